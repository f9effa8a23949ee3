/*
 * Plain data carriers. AlarmModel and MaterialBarcodeModel supply B_MainForm's insert parameters,
 * where a null alarm field or a null op1 becomes NULL. MachineVATParametersModel has no members.
 */
namespace AutoScale.Model
{
    public class AlarmModel
    {
        public string AlarmCode { get; set; }
        public string AlarmMsg { get; set; }
        public string AlarmNote { get; set; }
        public string AlarmGroup { get; set; }
    }

    public class MaterialBarcodeModel
    {
        public string Barcode { get; set; }
        public string op1 { get; set; }
    }

    public class MachineVATParametersModel
    {
    }
}
