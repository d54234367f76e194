/*
 * Parses an XML project file from the Resources folder under the data path and fills the Project
 * passed by reference. It fills, in order, the environment, the simulation info, the yarns, the
 * guide-bar needle counts, the bars sorted by face, and the chain links with their courses. Most
 * values are read by attribute position rather than by name, so the attribute order in the file
 * must match these indexes. If reading or parsing the file fails, UIManager.FileLoaded is set
 * false and the method returns. Errors after that point, such as a missing node or a bad number,
 * propagate to the caller.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Globalization;
using DoubleRaschel;

public class DataManager : MonoBehaviour
{
    public static void LoadData(ref Project project, string fileName)
    {

        XmlDocument doc = new XmlDocument();
        // A null resolver stops the document from fetching external resources such as DTDs while
        // it loads.
        doc.XmlResolver = null;

        try
        {
            string xmlStr = System.IO.File.ReadAllText(Application.dataPath + "/Resources/" + fileName);
            doc.LoadXml(xmlStr);
        }
        catch
        {
            // FileLoaded false marks the load as failed; UIManager then shows the popup instead of
            // the simulation.
            UIManager.FileLoaded = false;
            return;
        }

        // Only the first environment element is read.
        XmlNode env_node = doc.GetElementsByTagName("environment")[0];

        string type = env_node.SelectSingleNode("Project_type").Attributes[0].InnerText;

        // A type string other than these three leaves the incoming project in place, and the
        // fields below are written into it.
        if (type == "Tricot")
            project = new Project(ProjectType.ProjectTricot);
        else if (type == "DoubleRaschel")
            project = new Project(ProjectType.ProjectDoubleRaschel);
        else if (type == "RaschelJacquard")
            project = new Project(ProjectType.ProjectJacquard);

        project.environment.course = int.Parse(env_node.SelectSingleNode("Course").Attributes[0].InnerText);
        project.environment.wpi = int.Parse(env_node.SelectSingleNode("WPI").Attributes[0].InnerText);
        // Floats are parsed with the invariant culture, so a value such as "2.5" reads the same
        // under any system locale.
        project.environment.cpc = float.Parse(env_node.SelectSingleNode("CPC").Attributes[0].InnerText, CultureInfo.InvariantCulture);
        project.environment.width = int.Parse(env_node.SelectSingleNode("Width").Attributes[0].InnerText);

        XmlNode simul_node = doc.GetElementsByTagName("simulationInfo")[0];

        project.simulationInfo.fTexCPC = float.Parse(simul_node.SelectSingleNode("cpc").Attributes[0].InnerText, CultureInfo.InvariantCulture);
        project.simulationInfo.fTexWidth = float.Parse(simul_node.SelectSingleNode("width").Attributes[0].InnerText, CultureInfo.InvariantCulture);
        project.simulationInfo.nFuzz = int.Parse(simul_node.SelectSingleNode("fuzz").Attributes[0].InnerText);

        XmlNodeList yarns = doc.GetElementsByTagName("yarn");

        for (int i = 0; i < yarns.Count; i++)
        {
            Yarn yarn = new Yarn();
            XmlNode colorInfo = yarns[i].SelectSingleNode("yarncolor").SelectSingleNode("RGB");

            // The RGB attributes are taken in reverse: the third gives red and the first gives
            // blue.
            yarn.r = int.Parse(colorInfo.Attributes[2].InnerText);
            yarn.g = int.Parse(colorInfo.Attributes[1].InnerText);
            yarn.b = int.Parse(colorInfo.Attributes[0].InnerText);

            yarn.transparency = float.Parse(yarns[i].SelectSingleNode("transparency").InnerText, CultureInfo.InvariantCulture);
            yarn.thickness = float.Parse(yarns[i].SelectSingleNode("thickness").InnerText, CultureInfo.InvariantCulture);
            yarn.filaments = int.Parse(yarns[i].SelectSingleNode("filaments").InnerText);
            yarn.contraction = float.Parse(yarns[i].SelectSingleNode("contraction").InnerText, CultureInfo.InvariantCulture);
            yarn.reflection = float.Parse(yarns[i].SelectSingleNode("reflection").InnerText, CultureInfo.InvariantCulture);

            // Material and type are passed as raw strings to the yarn's setters, which convert
            // them.
            yarn.Set_YarnMaterial(yarns[i].SelectSingleNode("material").InnerText);
            yarn.Set_YarnType(yarns[i].SelectSingleNode("type").InnerText);

            // Yarns are appended in document order.
            project.yarns.yarnList.Add(yarn);
        }

        XmlNode barinfo = doc.GetElementsByTagName("guidebar")[0].SelectSingleNode("bar_info");

        // Child 0 holds the front count, child 1 the pile count and child 2 the back count.
        project.guidebar.needle_front = int.Parse(barinfo.ChildNodes[0].Attributes[0].InnerText);
        project.guidebar.needle_back = int.Parse(barinfo.ChildNodes[2].Attributes[0].InnerText);
        project.guidebar.needle_pile = int.Parse(barinfo.ChildNodes[1].Attributes[0].InnerText);

        // The text "False" or "True" in the second attribute selects whether the complete counts
        // come from each child's second or third attribute. Any other text leaves the complete
        // counts as they were.
        if (barinfo.Attributes[1].InnerText == "False")
        {
            project.guidebar.complete_needle_front = int.Parse(barinfo.ChildNodes[0].Attributes[1].InnerText);
            project.guidebar.complete_needle_pile = int.Parse(barinfo.ChildNodes[1].Attributes[1].InnerText);
            project.guidebar.complete_needle_back = int.Parse(barinfo.ChildNodes[2].Attributes[1].InnerText);
        }
        else if (barinfo.Attributes[1].InnerText == "True")
        {
            project.guidebar.complete_needle_front = int.Parse(barinfo.ChildNodes[0].Attributes[2].InnerText);
            project.guidebar.complete_needle_pile = int.Parse(barinfo.ChildNodes[1].Attributes[2].InnerText);
            project.guidebar.complete_needle_back = int.Parse(barinfo.ChildNodes[2].Attributes[2].InnerText);
        }

        // GetElementsByTagName searches the whole document, so every "bar" element at any depth is
        // loaded.
        XmlNodeList bars = doc.GetElementsByTagName("bar");

        for (int i = 0; i < bars.Count; i++)
        {
            Bar curBar = new Bar();
            XmlNode threading = bars[i].SelectSingleNode("threading");

            // The threading attributes at positions 0, 1 and 3 are read, and position 2 is not.
            curBar.xStart = int.Parse(threading.Attributes[0].InnerText);
            curBar.chainlink = int.Parse(threading.Attributes[1].InnerText);
            curBar.count = int.Parse(threading.Attributes[3].InnerText);

            XmlNodeList inoutNodes = threading.SelectNodes("inout");

            for (int j = 0; j < inoutNodes.Count; j++)
            {
                Threading threadInfo = new Threading();

                // bool.Parse accepts "True" or "False" in any letter case. Any other text throws a
                // FormatException.
                threadInfo.type = bool.Parse(inoutNodes[j].Attributes[0].InnerText);
                threadInfo.count = int.Parse(inoutNodes[j].Attributes[1].InnerText);
                threadInfo.yarnIndex = int.Parse(inoutNodes[j].Attributes[2].InnerText);

                if (inoutNodes[j].Attributes[3].InnerText == "True")
                {
                    threadInfo.transparent = true;
                }
                else if (inoutNodes[j].Attributes[3].InnerText == "False")
                {
                    threadInfo.transparent = false;
                }
                // This parse sets the final value of transparent, whatever the branches above
                // assigned.
                threadInfo.transparent = (bool.Parse(inoutNodes[j].Attributes[3].InnerText));

                curBar.threadingList.Add(threadInfo);
            }

            // The face comes from the bar's third attribute and the index from its second.
            curBar.SetBarFace(bars[i].Attributes[2].InnerText);
            curBar.index = int.Parse(bars[i].Attributes[1].InnerText);

            // A bar whose face matches none of these cases is added to no list.
            switch (curBar.face)
            {
                case BarFace.FaceFront:
                    project.guidebar.frontbarList.Add(curBar);
                    break;
                case BarFace.FacePile:
                    project.guidebar.pilebarList.Add(curBar);
                    break;
                case BarFace.FaceBack:
                    project.guidebar.backbarList.Add(curBar);
                    break;
            }
        }

        XmlNode chainlinks = doc.GetElementsByTagName("chainlinks")[0];

        // The two counts are stored as read and are not checked against the number of child
        // elements.
        project.chainlinks.chainlinkCount = int.Parse(chainlinks.Attributes[0].InnerText);
        project.chainlinks.courseCount = int.Parse(chainlinks.Attributes[1].InnerText);
        // A new list replaces any chain links the project already held.
        project.chainlinks.list_Chainlink = new List<Chainlink>();

        XmlNodeList chainlinkNodes = chainlinks.SelectNodes("chainlink");

        for (int i = 0; i < chainlinkNodes.Count; i++)
        {
            Chainlink curChainlink = new Chainlink();
            curChainlink.index = int.Parse(chainlinkNodes[i].Attributes[0].InnerText);
            curChainlink.autocalc = int.Parse(chainlinkNodes[i].Attributes[1].InnerText);
            curChainlink.courseList = new List<Course>();

            XmlNodeList courseNodes = chainlinkNodes[i].SelectSingleNode("courses").SelectNodes("course");

            for (int j = 0; j < courseNodes.Count; j++)
            {
                Course course = new Course();

                // The four flags come from the first four attributes, in order.
                course.isLoop = bool.Parse(courseNodes[j].Attributes[0].InnerText);
                course.isShearing = bool.Parse(courseNodes[j].Attributes[1].InnerText);
                course.isForce = bool.Parse(courseNodes[j].Attributes[2].InnerText);
                course.isRaise = bool.Parse(courseNodes[j].Attributes[3].InnerText);

                course.runin = int.Parse(courseNodes[j].Attributes[4].InnerText);
                course.defmmrack = int.Parse(courseNodes[j].Attributes[5].InnerText);
                course.mmarack = int.Parse(courseNodes[j].Attributes[6].InnerText);

                // The coordinates are read in reverse attribute order: position 9 gives y, 8 gives
                // x1 and 7 gives x2.
                course.y = int.Parse(courseNodes[j].Attributes[9].InnerText);
                course.x1 = int.Parse(courseNodes[j].Attributes[8].InnerText);
                course.x2 = int.Parse(courseNodes[j].Attributes[7].InnerText);
                curChainlink.courseList.Add(course);
            }

            project.chainlinks.list_Chainlink.Add(curChainlink);
        }
    }
}
