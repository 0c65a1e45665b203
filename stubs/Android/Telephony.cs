// Stand-in for Mono.Android's Android.Telephony cell types (CellInfoGsm, ...Lte, ...Cdma, ...Wcdma
// and their signal strengths). There is no radio here: TelephonyManager.AllCellInfo lists none.
namespace Android.Telephony
{
    public class CellSignalStrength : Java.Lang.Object
    {
        public int Dbm { get; set; }
    }

    public sealed class CellSignalStrengthGsm : CellSignalStrength { }
    public sealed class CellSignalStrengthLte : CellSignalStrength { }
    public sealed class CellSignalStrengthCdma : CellSignalStrength { }
    public sealed class CellSignalStrengthWcdma : CellSignalStrength { }

    public sealed class CellInfoGsm : CellInfo
    {
        public CellSignalStrengthGsm CellSignalStrength { get; } = new CellSignalStrengthGsm();
    }

    public sealed class CellInfoLte : CellInfo
    {
        public CellSignalStrengthLte CellSignalStrength { get; } = new CellSignalStrengthLte();
    }

    public sealed class CellInfoCdma : CellInfo
    {
        public CellSignalStrengthCdma CellSignalStrength { get; } = new CellSignalStrengthCdma();
    }

    public sealed class CellInfoWcdma : CellInfo
    {
        public CellSignalStrengthWcdma CellSignalStrength { get; } = new CellSignalStrengthWcdma();
    }
}
