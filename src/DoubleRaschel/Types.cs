namespace DoubleRaschel
{
    /// <summary>
    /// (int)barFace indexes SimulationContext.arrWidth: front 0, back 1, pile 2.
    /// </summary>
    public enum BarFace
    {
        FaceFront,
        FaceBack,
        FacePile,
    }

    public struct POINT
    {
        public int x;
        public int y;
    }

    public class LINE3D
    {
        public float Layer;
        // yarn diameter
        public float D;
        public float p1x, p1y;
        public float p2x, p2y;
        public Yarn yarn;
    }

    public enum LEG_STATE
    {
        NORMAL_LEG,
        TOP_LEG,
        TOP_LEG_FORCE,
        BOTTOM_LEG,
        BOTTOM_LEG_FORCE,
        OUT,
    }

    public enum LEG_TYPE
    {
        RR_LEG,
        RL_LEG,
        LR_LEG,
        LL_LEG,
    }

    public enum SLEG_TYPE
    {
        C_SLEG,
        L_SLEG,
        R_SLEG,
        LL_SLEG,
        RR_SLEG,
    }

    /// <summary>
    /// NONE is the untyped head that a course without a lap leaves.
    /// </summary>
    public enum HEAD_TYPE
    {
        NONE,
        O_HEAD,
        R_HEAD,
        L_HEAD,
        A_HEAD,
    }
}
