// Stand-in for the licence dongle library (AutoScaleEncryptDogMtd). There is no dongle and no key:
// every check fails with DogLoginFailEvent, before the check returns. It never passes.
using System.Timers;

namespace AutoScaleEncryptDogMtd
{
    public class AutoScaleEncrypt
    {
        public delegate void AutoScaleEncryptEvents(object obj);

        public event AutoScaleEncryptEvents DogLoginFailEvent;
        public event AutoScaleEncryptEvents FactoryTestEvent;
        public event AutoScaleEncryptEvents ExpDateCheckFailEvent;
        public event AutoScaleEncryptEvents ExpDataPastEvent;
        public event AutoScaleEncryptEvents DogCheckPassEvent;
        public event AutoScaleEncryptEvents DoTimerDogCheckEvent;

        private readonly Timer timer;

        /// <param name="minutes">the period of the timed re-check</param>
        public AutoScaleEncrypt(int minutes)
        {
            timer = new Timer(minutes * 60000);
            timer.Elapsed += (s, e) =>
            {
                if (DoTimerDogCheckEvent != null) DoTimerDogCheckEvent(null);
            };
            timer.Start();
        }

        public void AutoScaleEncryptDogCheck(bool isInitLoad)
        {
            if (DogLoginFailEvent != null) DogLoginFailEvent("no dongle found");
        }

        public string GetExpiryDate()
        {
            return string.Empty;
        }

        public bool CheckFactoryTest()
        {
            return false;
        }
    }
}
