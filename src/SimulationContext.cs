/*
 * Computes drawing parameters from a loaded Project once, in the constructor. These are the zoom,
 * thread density, real spacing per stitch, repeat height, per-face repeat widths, and index lists
 * of the front and back bar draw entries. The constructor reads the static Common repeat counts,
 * so Set_RepeatCount must run before construction to affect the result. It also reorders the
 * project's guide bars through OrderingBar before it counts draw entries.
 */
using System.Collections.Generic;
using DoubleRaschel;
using UnityEngine;

public class SimulationContext
{
    public ProjectType projectType;
    public int nHeight;
    public float cpc;
    public float WPI;
    public float nZoom;
    public float nSubZoom;
    public float TexWidth;
    public int nFuzz;
    public float realDistX;
    public float realDistY;
    public bool span_effect;
    /// <summary>
    /// Index 0 holds the front width, 1 the back width and 2 the pile width.
    /// </summary>
    public int[] arrWidth = new int[3];
    public List<int> frontBarEntry = new List<int>();
    public List<int> backBarEntry = new List<int>();

    public SimulationContext(Project project)
    {
        int z;

        int nGfrontAlign = 0;
        int nGpileAlign = 0;
        int nGbackAlign = 0;

        // With z fixed at 36, zoom is 360 and nSubZoom works out to 0, so the distance factor
        // below is 36.0.
        z = 36;

        int zoom = z * 10;

        if (z < 1)
        {
            z = 1;
            zoom = 10;
        }
        else if (z > 100)
        {
            z = 100;
            zoom = 1000;
        }

        projectType = project.environment.type;
        nZoom = z;
        nSubZoom = zoom - z * 10;
        TexWidth = project.simulationInfo.fTexWidth;
        nFuzz = project.simulationInfo.nFuzz;
        // The density is scaled to the texture width. For example, width 10 and wpi 18 with
        // TexWidth 5 give 36.
        WPI = (project.environment.width * project.environment.wpi) / TexWidth;
        cpc = project.simulationInfo.fTexCPC;

        // set up origin aligment
        if (projectType == ProjectType.ProjectDoubleRaschel || projectType == ProjectType.ProjectJacquard)
        {
            // The shared alignment is the lcd of the three complete-needle counts, and any
            // non-positive input yields -1. For example, 2, 4 and 3 give lcd(2, 4) = 4, then
            // lcd(4, 3) = 12, which the next line doubles to 24.
            int nGAlign = DRMath.lcd(DRMath.lcd(project.guidebar.complete_needle_front,
                project.guidebar.complete_needle_back),
                project.guidebar.complete_needle_pile);

            if (nGAlign <= 12) nGAlign *= 2;

            nGfrontAlign = nGAlign;
            nGbackAlign = nGAlign;
            nGpileAlign = nGAlign;
        }

        // set up repeat
        nHeight = project.environment.course * Common.COUNT_REPEAT_Y;

        if (nHeight <= 12) nHeight *= 2;

        // Spacing falls as density rises and grows linearly with zoom, so doubling WPI halves
        // realDistX.
        realDistX = (104.14f / WPI) * (nZoom + (nSubZoom / 10.0f));
        realDistY = (Common.DOT_PER_CM / cpc) * (nZoom + (nSubZoom / 10.0f));

        // The bars are ordered before the draw-entry counts below are read.
        project.guidebar.OrderingBar();

        switch (projectType)
        {
            case ProjectType.ProjectTricot:

                // Tricot takes the front complete-needle count directly instead of the lcd
                // alignment.
                nGfrontAlign = project.guidebar.complete_needle_front;
                arrWidth[0] = nGfrontAlign * Common.COUNT_REPEAT_X;

                for (int i = 0; i < project.guidebar.GetDrawEntries(BarFace.FaceFront).Count; i++)
                {
                    frontBarEntry.Add(i);
                }


                break;
            case ProjectType.ProjectDoubleRaschel:
                arrWidth[0] = nGfrontAlign * Common.COUNT_REPEAT_X;
                arrWidth[2] = nGpileAlign * Common.COUNT_REPEAT_X;
                arrWidth[1] = nGbackAlign * Common.COUNT_REPEAT_X;


                for (int i = 0; i < project.guidebar.GetDrawEntries(BarFace.FaceFront).Count; i++)
                {
                    frontBarEntry.Add(i);
                }

                for (int i = 0; i < project.guidebar.GetDrawEntries(BarFace.FaceBack).Count; i++)
                {
                    backBarEntry.Add(i);
                }


                break;
            case ProjectType.ProjectJacquard:

                // Jacquard triples the height and the pile and back widths. It leaves the front
                // width at 0 and the front entry list empty.
                nHeight *= 3;
                arrWidth[2] = nGpileAlign * Common.COUNT_REPEAT_X * 3;
                arrWidth[1] = nGbackAlign * Common.COUNT_REPEAT_X * 3;
                
                Debug.Log(arrWidth[2]);

                for (int i = 0; i < project.guidebar.GetDrawEntries(BarFace.FaceBack).Count; i++)
                {
                    backBarEntry.Add(i);
                }


                break;
        }


    }

    /// <summary>
    /// This writes the static Common counts, which every context constructed afterwards reads.
    /// </summary>
    public void Set_RepeatCount(int x, int y)
    {
        Common.COUNT_REPEAT_X = x;
        Common.COUNT_REPEAT_Y = y;
    }
}
