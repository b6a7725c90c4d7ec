using daltaRio;
using ExitGames.Client.DemoBasisCode;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// One engine event on its way to the other meeting participants. The main form fills the
    /// values that its event type needs and queues it on the DemoClient, which sends it.
    /// </summary>
    public class GeneralEventObject
    {
        public DemoPlayer.DemoEventCode EventType;

        public string StringValue;
        public string StringValue2;
        public string StringValue3;
        public int IntValue;
        public int UniqueIdValue;
        public bool BoolValue;
        public float FloatValue;
        public float X;
        public float Y;
        public float Z;

        public SectionInfoDotNET SectionInfoValue;
        public MiniModelInfoDotNET MiniModelInfoValue;
        public IdListDotNET IdListValue;
        public DistLabelInfoDotNET DistLabelInfoValue;
        public Markup3DDotNET Markup3DValue;
        public MatrixDotNET MatrixValue;
        public Vec4DotNET Vec4Value;
        public Vec3ArrayDotNET Vec3ArrayValue;
    }
}
