/*
 * Checks that DataManager.LoadData reads sample design files into a Project. Each test points
 * Host.dataPath at a sample's folder through Load, then compares the loaded environment, guide
 * bars, threading, yarns and chainlinks with the values that sample should give. Load sets
 * UIManager.FileLoaded to true before loading, so a false value afterwards can only come from the
 * load itself, as the last test checks with a null sample name. The second test switches the
 * current culture to German around one load and restores it in a finally block, so the tests that
 * follow keep the machine's culture.
 */
using System.Globalization;
using DoubleRaschel;
using UnityEngine;
using Xunit;

public class DataManagerTests
{
    /// <summary>
    /// LoadData fills the project through its ref argument, so when it assigns nothing, as in the
    /// failing case, the caller gets back the initial null.
    /// </summary>
    static Project Load(string sample)
    {
        Host.dataPath = Design.Folder(sample);
        // Setting the flag to true first makes each test see LoadData's own effect on it, whatever
        // an earlier test left there.
        UIManager.FileLoaded = true;
        Project project = null;
        DataManager.LoadData(ref project, "0");
        return project;
    }

    [Fact]
    public void ReadsTheTricotDesignByAttributePosition()
    {
        Project project = Load("Tricot");

        Assert.Equal(ProjectType.ProjectTricot, project.environment.type);
        Assert.Equal((4, 28, 60f), (project.environment.course, project.environment.wpi, project.environment.width));
        Assert.Equal((20f, 60f, 1), (project.simulationInfo.fTexCPC, project.simulationInfo.fTexWidth, project.simulationInfo.nFuzz));
        // RGB attributes stand as blue, green, red.
        Yarn yarn = project.yarns.yarnList[0];
        Assert.Equal((200, 80, 40, 24), (yarn.r, yarn.g, yarn.b, yarn.filaments));
        Assert.Equal(8, project.guidebar.complete_needle_front);
        Assert.Equal(3, project.guidebar.frontbarList.Count);
        Bar inlay = project.guidebar.frontbarList[2];
        Assert.Equal((3, 2, 0), (inlay.index, inlay.chainlink, inlay.xStart));
        Assert.Equal(2, inlay.threadingList.Count);
        Assert.False(inlay.threadingList[1].type);
        // x2, x1 and y are read from the last three attributes, in reverse.
        Course lapped = project.chainlinks.list_Chainlink[0].courseList[1];
        Assert.Equal((1, 2, 1), (lapped.x1, lapped.x2, lapped.y));
        Assert.True(project.chainlinks.list_Chainlink[1].courseList[1].isRaise);
        Assert.True(UIManager.FileLoaded);
    }

    [Fact]
    public void SortsTheDoubleRaschelBarsByFaceWithTheCompleteCountsOfTheTrueColumn()
    {
        Project project = Load("DoubleRaschel");

        Assert.Equal(ProjectType.ProjectDoubleRaschel, project.environment.type);
        Assert.Equal(new[] { 1, 2 }, project.guidebar.pilebarList.ConvertAll(b => b.index));
        // Assert.Single fails unless the list has exactly one bar, and then returns that bar, so
        // this line checks both the count and the index.
        Assert.Equal(3, Assert.Single(project.guidebar.frontbarList).index);
        Bar back = Assert.Single(project.guidebar.backbarList);
        Assert.True(back.threadingList[1].transparent);
        Assert.Equal((2, 2, 4), (project.guidebar.complete_needle_front, project.guidebar.complete_needle_pile, project.guidebar.complete_needle_back));
        // The children stand as front, pile, back, for both counts.
        Assert.Equal((4, 4, 6), (project.guidebar.needle_front, project.guidebar.needle_pile, project.guidebar.needle_back));
        Course course = project.chainlinks.list_Chainlink[0].courseList[1];
        Assert.True(course.isShearing);
        Assert.True(project.chainlinks.list_Chainlink[0].courseList[0].isLoop);
        // The file's decimals have a dot, whatever the machine's culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture writes decimals with a comma, so a parse that followed the current
        // culture would not give 18.5 from the file; the finally block restores the culture even
        // when the assertion throws.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(18.5f, Load("RaschelJacquard").environment.cpc);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AMissingFileMarksTheLoadAsFailed()
    {
        // A null sample name leaves LoadData with no design to read: the expected result is a null
        // project and the flag cleared from the true that Load set.
        Project project = Load(null);

        Assert.Null(project);
        Assert.False(UIManager.FileLoaded);
    }
}
