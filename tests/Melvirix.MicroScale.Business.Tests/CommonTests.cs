/*
 * Unit tests for the Common helpers: hex conversion, enum description lookup and the Countdown
 * timer's stop and restart.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Common;
using Xunit;

namespace Melvirix.MicroScale.Business.Tests
{
    public class CommonTests
    {
        private enum Sample
        {
            [Description("described")]
            WithDescription,
            Plain
        }

        [Fact]
        public void ConvertsToPaddedUpperHex()
        {
            // 91 is 5B in hex, padded on the left to four digits.
            Assert.Equal("005B", new Function().Convert10To16(91, 4));
        }

        [Fact]
        public void DescriptionFallsBackToTheName()
        {
            Assert.Equal("described", TypeHelper.GetIns().GetDescription(Sample.WithDescription));
            // A member without a Description attribute is reported by its own name.
            Assert.Equal("Plain", TypeHelper.GetIns().GetDescription(Sample.Plain));
        }

        [Fact]
        public void CountdownStoppedDoesNotElapseAndRestartRearms()
        {
            int elapsed = 0;
            Countdown countdown = new Countdown(1);
            countdown.TimeElapsedComplete += args => Interlocked.Increment(ref elapsed);
            countdown.Start();
            Thread.Sleep(500);
            countdown.Stop();
            Thread.Sleep(800);
            Assert.Equal(0, elapsed);
            // The second Start, 500 ms into this run, must reset the countdown. The check at 1200
            // ms expects no event yet, and the final check expects exactly one.
            countdown.Start();
            Thread.Sleep(500);
            countdown.Start();
            Thread.Sleep(700);
            Assert.Equal(0, elapsed);
            SpinWait.SpinUntil(() => elapsed > 0, 5000);
            Thread.Sleep(500);
            Assert.Equal(1, elapsed);
            // Keeps countdown reachable until after the last assertion so it is not collected
            // early.
            GC.KeepAlive(countdown);
        }
    }
}
