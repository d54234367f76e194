namespace DoubleRaschel
{
    /// <summary>
    /// One yarn of the design.
    /// </summary>
    public class Yarn
    {
        public int r, g, b;
        public float transparency;
        // denier
        public float thickness;
        public int filaments;
        public float contraction;
        public float reflection;
        public string material;
        public string type;

        public void Set_YarnMaterial(string value)
        {
            material = value;
        }

        public void Set_YarnType(string value)
        {
            type = value;
        }
    }

    /// <summary>
    /// One run of the threading: type false means empty needles.
    /// </summary>
    public class Threading
    {
        public bool type;
        public int count;
        public int yarnIndex;
        public bool transparent;
    }

    /// <summary>
    /// One course of a chain link: its lap positions and state.
    /// </summary>
    public class Course
    {
        public bool isLoop;
        public bool isShearing;
        public bool isForce;
        public bool isRaise;
        public int runin;
        public int defmmrack;
        public int mmarack;
        public int y;
        public int x1;
        public int x2;
    }
}
