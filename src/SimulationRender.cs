/*
 * Turns an OctopusSet grid into 3D line segments for heads, legs and SLEGs, and passes them to
 * each Octopus's Render_Head, Render_Leg and Render_SLeg. Draw first resets plusZ and the scaling
 * fields from the context. It then makes two full passes over the grid. The first pass gives each
 * used cell a sideways offset (plusX, plusY) perpendicular to the direction from its lower
 * neighbour. The second pass, through MappingOctopus, reads those offsets on neighbouring cells to
 * place segment endpoints, so it must run only after the first pass has covered every cell.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DoubleRaschel;

/// <summary>
/// Builds the yarn segments for one face of the fabric from an OctopusSet and hands them to each
/// Octopus for drawing. plusZ is added to every head and leg depth; each Draw sets it anew.
/// </summary>
public class SimulationRender
{
    /// <summary>
    /// Set by Draw as cell count times realDistX cast to int; for example, 10 cells with realDistX
    /// 2.7 gives 10 * 2 = 20.
    /// </summary>
    public int m_nOneRepeatWidth;
    public int m_nOneRepeatHeight;
    public int m_nFuzz;
    /// <summary>
    /// Multiplies every yarn diameter D computed in MappingHead, MappingLeg and MappingSLeg, and
    /// scales the jitter range in Draw.
    /// </summary>
    public int m_nZoom;
    public bool m_bColoronColor;
    public bool m_bRandomness;
    public int m_nTempMaxLayer;
    /// <summary>
    /// Depth added to every head and leg depth handed to the Octopus render calls; zero for the
    /// front face.
    /// </summary>
    float plusZ;
    /// <summary>
    /// Kept from the last Draw call so MappingLeg and MappingSLeg can pass it on to Render_Leg and
    /// Render_SLeg.
    /// </summary>
    BarFace barFace;
    /// <summary>
    /// Rotates the vector (x - sx, y - sy) by 90 degrees without normalising it, so the result is
    /// as long as the segment; from (0,0) to (3,1) it gives (-1,3).
    /// </summary>
    void FindNormalVector(float sx, float sy, float x, float y, ref float rx, ref float ry)
    {
        float ex, ey;
        ex = x - sx;
        ey = y - sy;

        rx = -ey;
        ry = ex;
    }
    public void Draw(OctopusSet OctoSet, SimulationContext context, BarFace barFace)
    {
        this.barFace = barFace;
        plusZ = 0;
        // The back face is lifted by the pile height times its correction factor, and every head
        // and leg depth drawn in this call includes that lift.
        if (barFace == BarFace.FaceBack)
        {
            plusZ += Common.PILE_HEIGHT * Common.PILE_CORRECTION_FACTOR;
        }
        m_nOneRepeatWidth = OctoSet.nWidth * (int)context.realDistX;
        m_nOneRepeatHeight = OctoSet.nHeight * (int)context.realDistY;
        // The sum is truncated toward zero; with nZoom 2 and nSubZoom 7 the value is 2.7, so
        // m_nZoom becomes 2.
        m_nZoom = (int)(context.nZoom + context.nSubZoom / 10f);

        m_nFuzz = context.nFuzz;

        // Draw forces this flag on for every render.
        m_bColoronColor = true;
        m_nTempMaxLayer = OctoSet.m_nBarMax;
        int nWidth, nHeight;
        nWidth = OctoSet.nWidth;
        nHeight = OctoSet.nHeight;
        // First pass: only a cell whose lower neighbour is also used gets new plusX and plusY.
        // Every other cell keeps the offset it already holds.
        for (int i = 0; i < nWidth; i++)
        {
            for (int j = 0; j < nHeight; j++)
            {
                Octopus octo = OctoSet.GetOctopus(i, j);
                // For j = 0 this asks for row -1, so the result depends on how GetOctopus treats
                // that index.
                Octopus prevOcto = OctoSet.GetOctopus(i, j - 1);
                if (octo.used)
                {
                    float x = OctoSet.FindRealPosX(octo, i);
                    float y = OctoSet.FindRealPosY(octo, j);
                    if (prevOcto.used)
                    {
                        // Jitter bound: with zoom 2 and fuzz 1, xx = 24.6, (int)25.6 - 12.3 =
                        // 12.7, and the range over 100 gives up to 0.127. With fuzz 0 the bound is
                        // (int)1 = 1, so a jitter of up to 0.01 still remains.
                        float xx = (12.3f * m_nZoom);
                        float nx = OctoSet.FindRealPosX(prevOcto, i) + Random.Range(0f, (int)(1 + xx * m_nFuzz) - xx * m_nFuzz / 2) / 100f;
                        float ny = OctoSet.FindRealPosY(prevOcto, j - 1) + Random.Range(0f, (int)(1 + xx * m_nFuzz) - xx * m_nFuzz / 2) / 100f;
                        float nrx = 0, nry = 0;
                        // The normal is as long as the distance between the two cells, so the
                        // offset grows with cell spacing. The factor 0.05 + 0.2 * head_wideness of
                        // the lower cell equals 0.25 when head_wideness is 1.
                        FindNormalVector(nx, ny, x, y, ref nrx, ref nry);
                        octo.plusX = nrx * (0.05f + 0.2f * prevOcto.head_wideness);
                        octo.plusY = nry * (0.05f + 0.2f * prevOcto.head_wideness);
                    }
                }
            }
        }
        // Second pass: it starts only after every offset has been set, because MappingOctopus
        // reads plusX and plusY of the upper, left and linked cells.
        for (int i = 0; i < nWidth; i++)
        {
            for (int j = 0; j < nHeight; j++)
            {
                Octopus octo = OctoSet.GetOctopus(i, j);
                if (octo.used)
                {
                    MappingOctopus(OctoSet, octo, i, j);
                }
            }
        }
    }
    void MappingOctopus(OctopusSet OctoSet, Octopus octo, int i, int j)
    {
        LEG leg;
        HEAD head;

        float x = OctoSet.FindRealPosX(octo, i);
        float y = OctoSet.FindRealPosY(octo, j);
        float head_stack = 0;
        // One slot per bar layer, all starting at 0. Any head.Layer must be below m_nBarMax or the
        // indexing throws.
        List<float> stackHeadSearch = new List<float>();
        for (int q = 0; q < OctoSet.m_nBarMax; q++)
        {
            stackHeadSearch.Add(0);
        }
        if (octo.hasHead)
        {
            // Each distinct layer gets a stack value of 4, 8, 12 and so on, in order of first
            // appearance. Heads on layers [2, 0, 2] give layer 2 the value 4 and layer 0 the value
            // 8, and MappingHead receives these minus 1 (3 and 7).
            for (int m = 0; m < octo.ListOfHead.Count; m++)
            {
                head = octo.ListOfHead[m];
                if (stackHeadSearch[head.Layer] == 0)
                {
                    head_stack += 4;
                    stackHeadSearch[head.Layer] = head_stack;
                }
            }

            for (int k = 0; k < octo.ListOfHead.Count; k++)
            {
                head = octo.ListOfHead[k];
                if (head.isTransParent == false)
                {
                    // The head spans from the cell above (j + 1) down to this cell. Each end
                    // becomes a pair of points at minus and plus its cell's offset.
                    Octopus upperOcto = OctoSet.GetOctopus(i, j + 1);
                    float x1 = OctoSet.FindRealPosX(upperOcto, i);
                    float y1 = OctoSet.FindRealPosY(upperOcto, j + 1);
                    // The upper positions are read before this check, but a head is drawn only
                    // when the upper cell is used.
                    if (upperOcto.used)
                    {
                        MappingHead(octo, head, x1 - upperOcto.plusX, y1 - upperOcto.plusY, x1 + upperOcto.plusX, y1 + upperOcto.plusY,
                     x - octo.plusX, y - octo.plusY, x + octo.plusX, y + octo.plusY, head.Layer, head.ht, stackHeadSearch[head.Layer] - 1);
                    }
                }
            }
        }

        for (int k = 0; k < octo.ListOfLeg.Count; k++)
        {
            leg = octo.ListOfLeg[k];
            if (leg.ls != LEG_STATE.OUT && leg.isTransParent == false)
            {
                Octopus oppoOcto = OctoSet.GetOctopus(leg.link.x, leg.link.y);
                float x1 = OctoSet.FindRealPosX(oppoOcto, leg.link.x);
                float y1 = OctoSet.FindRealPosY(oppoOcto, leg.link.y);

                // The first letter of the leg type picks the sign of this cell's offset (R adds, L
                // subtracts), and the second letter picks the sign at the linked cell.
                switch (leg.lt)
                {
                    case LEG_TYPE.RR_LEG:
                        {
                            MappingLeg(octo, leg, x + octo.plusX, y + octo.plusY, x1 + oppoOcto.plusX, y1 + oppoOcto.plusY, leg.Layer, leg.ls);
                        }
                        break;
                    case LEG_TYPE.RL_LEG:
                        {
                            MappingLeg(octo, leg, x + octo.plusX, y + octo.plusY, x1 - oppoOcto.plusX, y1 - oppoOcto.plusY, leg.Layer, leg.ls);
                        }
                        break;
                    case LEG_TYPE.LR_LEG:
                        {
                            MappingLeg(octo, leg, x - octo.plusX, y - octo.plusY, x1 + oppoOcto.plusX, y1 + oppoOcto.plusY, leg.Layer, leg.ls);
                        }
                        break;
                    case LEG_TYPE.LL_LEG:
                        {
                            MappingLeg(octo, leg, x - octo.plusX, y - octo.plusY, x1 - oppoOcto.plusX, y1 - oppoOcto.plusY, leg.Layer, leg.ls);
                        }
                        break;
                }
            }
        }

        // Stitch base for SLEGs: stlx1 and sty2 come from this cell, stlx2 and sty1 from its left
        // neighbour (i - 1).
        Octopus currOcto;
        Octopus leftOcto;
        float stlx1;
        float stlx2;
        float sty1;
        float sty2;
        currOcto = OctoSet.GetOctopus(i, j);
        leftOcto = OctoSet.GetOctopus(i - 1, j);
        stlx1 = 0;
        sty1 = 0;
        stlx2 = 0;
        sty2 = 0;
        if (leftOcto.used)
        {
            stlx1 = OctoSet.FindRealPosX(currOcto, i);
            sty2 = OctoSet.FindRealPosY(currOcto, j);

            stlx2 = OctoSet.FindRealPosX(leftOcto, i - 1);
            sty1 = OctoSet.FindRealPosY(leftOcto, j);
        }
        else
        {
            stlx1 = OctoSet.FindRealPosX(currOcto, i);
            sty2 = OctoSet.FindRealPosY(currOcto, j);

            stlx2 = stlx1;
            sty1 = sty2;
        }
        for (int k = 0; k < octo.ListOfSLeg.Count; k++)
        {
            SLEG sleg = octo.ListOfSLeg[k];
            if (sleg.ls != LEG_STATE.OUT && sleg.isTransParent == false)
            {
                Octopus currOcto1 = OctoSet.GetOctopus(sleg.link.x, sleg.link.y);
                Octopus leftOcto1 = OctoSet.GetOctopus(sleg.link.x - 1, sleg.link.y);
                float x3, x4;
                float y3, y4;
                // The same left-neighbour rule applies at the linked cell, giving x3 and y4 from
                // the linked cell and x4 and y3 from its left neighbour.
                if (leftOcto1.used)
                {
                    x3 = OctoSet.FindRealPosX(currOcto1, sleg.link.x);
                    y4 = OctoSet.FindRealPosY(currOcto1, sleg.link.y);

                    x4 = OctoSet.FindRealPosX(leftOcto1, sleg.link.x - 1);
                    y3 = OctoSet.FindRealPosY(leftOcto1, sleg.link.y);
                }
                else
                {
                    x3 = OctoSet.FindRealPosX(currOcto1, sleg.link.x);
                    y4 = OctoSet.FindRealPosY(currOcto1, sleg.link.y);

                    x4 = x3;
                    y3 = y4;
                }

                float sx = 0;
                float sy = 0;
                float ex = 0;
                float ey = 0;
                // slt1 picks a point on the line from this cell (LL) to the left cell (RR): L lies
                // 20% of the way, C halfway, and R 80%. With stlx1 = 10 and stlx2 = 0, the x
                // values are 10, 8, 5, 2 and 0. Any other type leaves the start at (0,0).
                switch (sleg.slt1)
                {
                    case SLEG_TYPE.LL_SLEG:
                        {
                            sx = stlx1;
                            sy = sty2;
                        }
                        break;
                    case SLEG_TYPE.L_SLEG:
                        {
                            sx = 0.8f * stlx1 + 0.2f * stlx2;
                            sy = 0.8f * sty2 + 0.2f * sty1;
                        }
                        break;
                    case SLEG_TYPE.C_SLEG:
                        {
                            sx = (stlx1 + stlx2) * 0.5f;
                            sy = (sty2 + sty1) * 0.5f;
                        }
                        break;
                    case SLEG_TYPE.R_SLEG:
                        {
                            sx = 0.2f * stlx1 + 0.8f * stlx2;
                            sy = 0.2f * sty2 + 0.8f * sty1;
                        }
                        break;
                    case SLEG_TYPE.RR_SLEG:
                        {
                            sx = stlx2;
                            sy = sty1;
                        }
                        break;
                }
                // slt2 uses the same weights on the linked cell's pair to place the end point.
                switch (sleg.slt2)
                {
                    case SLEG_TYPE.LL_SLEG:
                        {
                            ex = x3;
                            ey = y4;
                        }
                        break;
                    case SLEG_TYPE.L_SLEG:
                        {
                            ex = 0.8f * x3 + 0.2f * x4;
                            ey = 0.8f * y4 + 0.2f * y3;
                        }
                        break;
                    case SLEG_TYPE.C_SLEG:
                        {
                            ex = (x3 + x4) * 0.5f;
                            ey = (y4 + y3) * 0.5f;
                        }
                        break;
                    case SLEG_TYPE.R_SLEG:
                        {
                            ex = 0.2f * x3 + 0.8f * x4;
                            ey = 0.2f * y4 + 0.8f * y3;
                        }
                        break;
                    case SLEG_TYPE.RR_SLEG:
                        {
                            ex = x4;
                            ey = y3;
                        }
                        break;
                }
                MappingSLeg(octo, sleg, sx, sy, ex, ey, sleg.Layer, sleg.ls);
            }
        }
    }

    /// <summary>
    /// Builds a loop from four points. (x1,y1) and (x2,y2) are the upper cell's minus and plus
    /// points, and (x3,y3) and (x4,y4) are this cell's. Each side gets a chain of four segments
    /// rising from a lower point to a peak just above the upper midpoint. The segments are sorted
    /// into five lists for Render_Head.
    /// </summary>
    void MappingHead(Octopus Octo, HEAD head, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4, float Layer
       , HEAD_TYPE ht, float head_stack)
    {
        List<LINE3D> listOfTop = new List<LINE3D>();
        List<LINE3D> listOfTop2 = new List<LINE3D>();
        List<LINE3D> listOfBottom = new List<LINE3D>();
        List<LINE3D> listOfBottom2 = new List<LINE3D>();
        List<LINE3D> tempList = new List<LINE3D>();

        // D is the yarn diameter in dots at the current zoom. L = 0.8 + 0.2 * Layer scales the
        // loop, so layer 1 gives 1.0 and layer 3 gives 1.4.
        float D = DRMath.DenierToDiameter(head.yarn.thickness, head.yarn.filaments) * Common.DOT_PER_CM * m_nZoom;
        float L = 0.8f + 0.2f * Layer;
        // A_HEAD puts both lower feet at the minus point (x3,y3) and R_HEAD at the plus point
        // (x4,y4). Any other type keeps both feet apart.
        if (ht == HEAD_TYPE.A_HEAD)
        {
            x4 = x3;
            y4 = y3;

        }
        else if (ht == HEAD_TYPE.R_HEAD)
        {
            x3 = x4;
            y3 = y4;

        }


        // hx1 points from the lower midpoint to the upper midpoint, and dx1 is half the upper
        // pair's span. hx2 and nx point from the feet (x3,y3) and (x4,y4) to the upper midpoint.
        float hx1 = (0.5f * (x1 + x2) - 0.5f * (x3 + x4));
        float hy1 = (0.5f * (y1 + y2) - 0.5f * (y3 + y4));

        float dx1 = 0.5f * (x1 - x2);
        float dy1 = 0.5f * (y1 - y2);

        float hx2 = (0.5f * (x1 + x2) - x3);
        float hy2 = (0.5f * (y1 + y2) - y3);

        float nx = (0.5f * (x1 + x2) - x4);
        float ny = (0.5f * (y1 + y2) - y4);

        // pCenter is the upper pair's midpoint: x2 + (x1 - x2) / 2.
        float pCenterX = x2 + dx1;
        float pCenterY = y2 + dy1;


        // Unit direction across the upper pair. It is zero when the pair coincides (a zero offset)
        // so no division by zero occurs; the diameter pushes then vanish.
        float theta_sqrt = Mathf.Sqrt(dx1 * dx1 + dy1 * dy1);
        float nrx;
        float nry;
        if (theta_sqrt == 0)
        {
            nrx = 0;
            nry = 0;
        }
        else
        {
            nrx = dx1 / theta_sqrt;
            nry = dy1 / theta_sqrt;
        }


        // First arm: it starts 0.2 * L of hx1 beyond the centre and swings toward the (x2,y2)
        // side, pushed outward by 0.2 D and then 0.3 D. It comes back halfway toward (x4,y4) and
        // ends there. Its segments go to listOfTop, listOfBottom and tempList.
        LINE3D line1 = new LINE3D();
        line1.Layer = Layer;
        line1.D = D;
        line1.p1x = pCenterX + hx1 * 0.2f * L;
        line1.p1y = pCenterY + hy1 * 0.2f * L;
        line1.p2x = pCenterX + hx1 * 0.1f * L - dx1 * 0.8f * L - 0.2f * D * nrx * L;
        line1.p2y = pCenterY + hy1 * 0.1f * L - dy1 * 0.8f * L - 0.2f * D * nry * L;
        line1.yarn = head.yarn;
        listOfTop.Add(line1);

        LINE3D line2 = new LINE3D();
        line2.Layer = Layer;
        line2.D = D;
        line2.p1x = line1.p2x;
        line2.p1y = line1.p2y;
        line2.p2x = pCenterX - dx1 * L - 0.3f * D * nrx * L;
        line2.p2y = pCenterY - dy1 * L - 0.3f * D * nry * L;
        line2.yarn = head.yarn;
        listOfBottom.Add(line2);

        LINE3D line3 = new LINE3D();
        line3.Layer = Layer;
        line3.D = D;
        line3.p1x = line2.p2x;
        line3.p1y = line2.p2y;
        line3.p2x = pCenterX - nx * 0.5f - dx1 * 0.5f * L - 0.2f * D * nrx * L;
        line3.p2y = pCenterY - ny * 0.5f - dy1 * 0.5f * L - 0.2f * D * nry * L;
        line3.yarn = head.yarn;
        tempList.Add(line3);

        LINE3D line4 = new LINE3D();
        line4.Layer = Layer;
        line4.D = D;
        line4.p1x = line3.p2x;
        line4.p1y = line3.p2y;
        line4.p2x = x4;
        line4.p2y = y4;
        line4.yarn = head.yarn;
        tempList.Add(line4);

        // Mirror arm: it starts at the same peak and swings toward the (x1,y1) side with opposite
        // diameter pushes, ending at (x3,y3). Its segments go to listOfTop, listOfTop2 and
        // listOfBottom2.
        LINE3D line1_2 = new LINE3D();
        line1_2.Layer = Layer;
        line1_2.D = D;
        line1_2.p1x = pCenterX + hx1 * 0.2f * L;
        line1_2.p1y = pCenterY + hy1 * 0.2f * L;
        line1_2.p2x = pCenterX + hx1 * 0.1f * L + dx1 * 0.8f * L + 0.2f * D * nrx * L;
        line1_2.p2y = pCenterY + hy1 * 0.1f * L + dy1 * 0.8f * L + 0.2f * D * nry * L;
        line1_2.yarn = head.yarn;
        listOfTop.Add(line1_2);

        LINE3D line2_2 = new LINE3D();
        line2_2.Layer = Layer;
        line2_2.D = D;
        line2_2.p1x = line1_2.p2x;
        line2_2.p1y = line1_2.p2y;
        line2_2.p2x = pCenterX + dx1 * L + 0.3f * D * nrx * L;
        line2_2.p2y = pCenterY + dy1 * L + 0.3f * D * nry * L;
        line2_2.yarn = head.yarn;
        listOfTop2.Add(line2_2);

        LINE3D line3_2 = new LINE3D();
        line3_2.Layer = Layer;
        line3_2.D = D;
        line3_2.p1x = line2_2.p2x;
        line3_2.p1y = line2_2.p2y;
        line3_2.p2x = pCenterX - hx2 * 0.5f + dx1 * 0.5f * L + 0.2f * D * nrx * L;
        line3_2.p2y = pCenterY - hy2 * 0.5f + dy1 * 0.5f * L + 0.2f * D * nry * L;
        line3_2.yarn = head.yarn;
        listOfBottom2.Add(line3_2);

        LINE3D line4_2 = new LINE3D();
        line4_2.Layer = Layer;
        line4_2.D = D;
        line4_2.p1x = line3_2.p2x;
        line4_2.p1y = line3_2.p2y;
        line4_2.p2x = x3;
        line4_2.p2y = y3;
        line4_2.yarn = head.yarn;
        listOfBottom2.Add(line4_2);
        // Depth is this layer's stack value minus 1, plus the face lift.
        Octo.Render_Head(head, listOfTop, listOfTop2, listOfBottom, listOfBottom2, tempList, head_stack + plusZ);
    }

    /// <summary>
    /// Splits the leg from (ox,oy) to (sx,sy) into three segments at 10% and 90%. From x = 0 to 100
    /// they run 0–10, 10–90 and 90–100.
    /// </summary>
    void MappingLeg(Octopus Octo, LEG leg, float ox, float oy, float sx, float sy, float layer, LEG_STATE ls)
    {
        List<LINE3D> listOfLines = new List<LINE3D>();
        float D = DRMath.DenierToDiameter(leg.yarn.thickness, leg.yarn.filaments) * Common.DOT_PER_CM * m_nZoom;

        {
            LINE3D line1 = new LINE3D();
            line1.Layer = layer;
            line1.D = D;
            line1.p1x = ox;
            line1.p1y = oy;
            line1.p2x = sx * 0.1f + ox * 0.9f;
            line1.p2y = sy * 0.1f + oy * 0.9f;
            line1.yarn = leg.yarn;
            listOfLines.Add(line1);
        }
        LINE3D line3;
        // Every listed state builds the same middle segment from the 10% point to the 90% point.
        if (ls == LEG_STATE.TOP_LEG || ls == LEG_STATE.TOP_LEG_FORCE)
        {
            LINE3D line2 = new LINE3D();
            line2.Layer = layer;
            line2.D = D;
            line2.p1x = sx * 0.1f + ox * 0.9f;
            line2.p1y = sy * 0.1f + oy * 0.9f;
            line2.p2x = ox * 0.1f + sx * 0.9f;
            line2.p2y = oy * 0.1f + sy * 0.9f;
            line2.yarn = leg.yarn;
            listOfLines.Add(line2);
        }
        else if (ls == LEG_STATE.BOTTOM_LEG || ls == LEG_STATE.BOTTOM_LEG_FORCE)
        {
            LINE3D line2 = new LINE3D();
            line2.Layer = layer;
            line2.D = D;
            line2.p1x = sx * 0.1f + ox * 0.9f;
            line2.p1y = sy * 0.1f + oy * 0.9f;
            line2.p2x = ox * 0.1f + sx * 0.9f;
            line2.p2y = oy * 0.1f + sy * 0.9f;
            line2.yarn = leg.yarn;
            listOfLines.Add(line2);
        }
        else
        {
            LINE3D line2 = new LINE3D();
            line2.Layer = layer;
            line2.D = D;
            line2.p1x = sx * 0.1f + ox * 0.9f;
            line2.p1y = sy * 0.1f + oy * 0.9f;
            line2.p2x = ox * 0.1f + sx * 0.9f;
            line2.p2y = oy * 0.1f + sy * 0.9f;
            line2.yarn = leg.yarn;
            listOfLines.Add(line2);
        }
        {
            line3 = new LINE3D();
            line3.Layer = layer;
            line3.D = D;
            line3.p1x = ox * 0.1f + sx * 0.9f;
            line3.p1y = oy * 0.1f + sy * 0.9f;
            line3.p2x = sx;
            line3.p2y = sy;
            line3.yarn = leg.yarn;
            listOfLines.Add(line3);
        }
        // Leg depth is its layer plus the face lift.
        Octo.Render_Leg(leg, listOfLines, layer + plusZ, barFace);
    }

    /// <summary>
    /// Uses the same 10%/90% three-segment split as MappingLeg for a stitch leg between the points
    /// chosen in MappingOctopus.
    /// </summary>
    void MappingSLeg(Octopus Octo, SLEG Sleg, float ox, float oy, float sx, float sy, float layer, LEG_STATE ls)
    {
        List<LINE3D> listOfLines = new List<LINE3D>();
        float D = DRMath.DenierToDiameter(Sleg.yarn.thickness, Sleg.yarn.filaments) * Common.DOT_PER_CM * m_nZoom;

        {
            LINE3D line1 = new LINE3D();
            line1.Layer = layer;
            line1.D = D;
            line1.p1x = ox;
            line1.p1y = oy;
            line1.p2x = sx * 0.1f + ox * 0.9f;
            line1.p2y = sy * 0.1f + oy * 0.9f;
            line1.yarn = Sleg.yarn;
            listOfLines.Add(line1);
        }
        LINE3D line3;
        // As with legs, each state yields the identical 10%-to-90% middle segment.
        if (ls == LEG_STATE.TOP_LEG || ls == LEG_STATE.TOP_LEG_FORCE)
        {
            LINE3D line2 = new LINE3D();
            line2.Layer = layer;
            line2.D = D;
            line2.p1x = sx * 0.1f + ox * 0.9f;
            line2.p1y = sy * 0.1f + oy * 0.9f;
            line2.p2x = ox * 0.1f + sx * 0.9f;
            line2.p2y = oy * 0.1f + sy * 0.9f;
            line2.yarn = Sleg.yarn;
            listOfLines.Add(line2);
        }
        else if (ls == LEG_STATE.BOTTOM_LEG || ls == LEG_STATE.BOTTOM_LEG_FORCE)
        {
            LINE3D line2 = new LINE3D();
            line2.Layer = layer;
            line2.D = D;
            line2.p1x = sx * 0.1f + ox * 0.9f;
            line2.p1y = sy * 0.1f + oy * 0.9f;
            line2.p2x = ox * 0.1f + sx * 0.9f;
            line2.p2y = oy * 0.1f + sy * 0.9f;
            line2.yarn = Sleg.yarn;
            listOfLines.Add(line2);
        }
        else
        {
            LINE3D line2 = new LINE3D();
            line2.Layer = layer;
            line2.D = D;
            line2.p1x = sx * 0.1f + ox * 0.9f;
            line2.p1y = sy * 0.1f + oy * 0.9f;
            line2.p2x = ox * 0.1f + sx * 0.9f;
            line2.p2y = oy * 0.1f + sy * 0.9f;
            line2.yarn = Sleg.yarn;
            listOfLines.Add(line2);
        }
        {
            line3 = new LINE3D();
            line3.Layer = layer;
            line3.D = D;
            line3.p1x = ox * 0.1f + sx * 0.9f;
            line3.p1y = oy * 0.1f + sy * 0.9f;
            line3.p2x = sx;
            line3.p2y = sy;
            line3.yarn = Sleg.yarn;
            listOfLines.Add(line3);
        }
        // SLEG depth is its layer plus the face lift.
        Octo.Render_SLeg(Sleg, listOfLines, layer + plusZ, barFace);
    }
}
