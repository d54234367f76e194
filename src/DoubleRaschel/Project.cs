using System.Collections.Generic;

namespace DoubleRaschel
{
    /// <summary>
    /// The order matters: UIManager picks its panel by the enum's value.
    /// </summary>
    public enum ProjectType
    {
        ProjectTricot,
        ProjectDoubleRaschel,
        ProjectJacquard,
    }

    /// <summary>
    /// The contents of one design file.
    /// </summary>
    public class Project
    {
        public Environment environment = new Environment();
        public SimulationInfo simulationInfo = new SimulationInfo();
        public Yarns yarns = new Yarns();
        public Guidebar guidebar = new Guidebar();
        public Chainlinks chainlinks = new Chainlinks();

        public Project(ProjectType type)
        {
            environment.type = type;
        }
    }

    public class Environment
    {
        public ProjectType type;
        public int course;
        public int wpi;
        public float cpc;
        public float width;
    }

    public class SimulationInfo
    {
        public float fTexCPC;
        public float fTexWidth;
        public int nFuzz;
    }

    public class Yarns
    {
        public List<Yarn> yarnList = new List<Yarn>();
    }
}
