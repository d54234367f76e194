/*
 * Builds the tube mesh for one knitted head. Render turns the given line lists into four groups of
 * four control points and stores them in fields. Then, only when TREATMENT.sideState is ALL, it
 * picks a shape from isShearing and isLoop. Render_Normal, Render_Shearing and Render_LoopNap
 * order or reshape those sixteen points and pass them to CreateMesh, which sweeps a square
 * cross-section along the path, ten steps per four-point group. The Render_ methods read the
 * fields that Render fills, so they are only meaningful inside a Render call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DoubleRaschel{
    public class HEAD : MonoBehaviour {
        public int Layer;
        public Yarn yarn;
        public HEAD_TYPE ht;
        public int ratio;
        public bool isTransParent;
        [SerializeField]
        MeshFilter LeftHighHead_meshFilter;
        [SerializeField]
        MeshFilter RightHighHead_meshFilter;
        [SerializeField]
        MeshRenderer LeftHighHead_meshRenderer;
        [SerializeField]
        MeshRenderer RightHighHead_meshRenderer;

        /// <summary>
        /// Sweep step count for the normal and loop shapes. CreateMesh spends ten steps on each
        /// four-point group, so 40 covers all four groups of the sixteen points.
        /// </summary>
        int lerpPoint = 40;
        public bool isFront = true;
        public bool isPile;
        public int shearing_Head_Number;
        public bool isLoop;
        public bool isShearing;

        /// <summary>
        /// Filled anew by each Render call: four control points a list.
        /// </summary>
        List<Vector3> rightHeadPos = new List<Vector3>(), leftHeadPos = new List<Vector3>();
        List<Vector3> rightLowPos = new List<Vector3>(), leftLowPos = new List<Vector3>();

        /// <summary>
        /// Each group runs from one line end to the other through two inner points. For high[0] the
        /// inner points sit one third along x at p1's height, then at p2's x one third of the way
        /// from p2 up to p1. For example p1=(0,100) and p2=(30,40) give (9.9,100) and (30,59.8),
        /// which rounds the corner. Points sit at z = head_stack*10, except the outer end of each
        /// low group at head_stack*10.1. Needs two entries in high, leftlow and rightlow, and one
        /// in leftmid and rightmid.
        /// </summary>
        public void Render(List<LINE3D> high,List<LINE3D> leftmid, List<LINE3D> rightmid, List<LINE3D> leftlow, List<LINE3D> rightlow, float head_stack) {

            // Clearing keeps each list at exactly four points, which the Render_ methods index as
            // 0 to 3.
            rightHeadPos.Clear(); leftHeadPos.Clear();
            rightLowPos.Clear(); leftLowPos.Clear();
            leftHeadPos.Add(new Vector3(high[0].p1x, high[0].p1y, head_stack * 10));
            leftHeadPos.Add(new Vector3(high[0].p1x + (high[0].p2x - high[0].p1x) * 0.33f, high[0].p1y, head_stack * 10));
            leftHeadPos.Add(new Vector3(high[0].p2x, high[0].p2y + (high[0].p1y - high[0].p2y) * 0.33f, head_stack * 10));
            leftHeadPos.Add(new Vector3(high[0].p2x, high[0].p2y, head_stack * 10));

            rightHeadPos.Add(new Vector3(high[1].p2x, high[1].p2y, head_stack * 10));
            rightHeadPos.Add(new Vector3(high[1].p2x, high[1].p2y + (high[1].p1y - high[1].p2y) * 0.33f, head_stack * 10));
            rightHeadPos.Add(new Vector3(high[1].p1x + (high[1].p2x - high[1].p1x) * 0.33f, high[1].p1y, head_stack * 10));
            rightHeadPos.Add(new Vector3(high[1].p1x, high[1].p1y, head_stack * 10));

            leftLowPos.Add(new Vector3(leftlow[1].p2x, leftlow[1].p2y, head_stack * 10.1f));
            leftLowPos.Add(new Vector3(leftlow[1].p1x, leftlow[1].p1y, head_stack * 10));
            leftLowPos.Add(new Vector3(leftlow[0].p1x, leftlow[0].p1y, head_stack * 10));
            leftLowPos.Add(new Vector3(leftmid[0].p1x, leftmid[0].p1y, head_stack * 10));

            rightLowPos.Add(new Vector3(rightmid[0].p1x, rightmid[0].p1y, head_stack * 10));
            rightLowPos.Add(new Vector3(rightlow[0].p1x, rightlow[0].p1y, head_stack * 10));
            rightLowPos.Add(new Vector3(rightlow[1].p1x, rightlow[1].p1y, head_stack * 10));
            rightLowPos.Add(new Vector3(rightlow[1].p2x, rightlow[1].p2y, head_stack * 10.1f));

            // Under any other side state nothing is assigned here, so the filters keep their
            // previous meshes. With isShearing and isLoop both set, no branch runs either.
            if(TREATMENT.sideState == TREATMENT.TREATEMENT_SIDE.ALL) {
                if (!isShearing && !isLoop) {
                    LeftHighHead_meshFilter.mesh = Render_Normal(leftlow[0].D, head_stack);
                    // The 0–255 yarn channels are scaled to 0–1, and alpha is 0 whatever
                    // yarn.transparency holds.
                    LeftHighHead_meshRenderer.material.color = new Color(yarn.r / 255.0f, yarn.g / 255.0f, yarn.b / 255.0f, 0.0f);
                }
                else if (!isShearing && isLoop) {
                    LeftHighHead_meshFilter.mesh = Render_LoopNap(leftlow[0].D, head_stack);
                    LeftHighHead_meshRenderer.material.color = new Color(yarn.r / 255.0f, yarn.g / 255.0f, yarn.b / 255.0f, 0.0f);
                }
                else if (isShearing && !isLoop) {
                    LeftHighHead_meshFilter.mesh = Render_Shearing(leftlow[0].D, head_stack);
                    LeftHighHead_meshRenderer.material.color = new Color(yarn.r / 255.0f, yarn.g / 255.0f, yarn.b / 255.0f, 0.0f);
                    // Each call builds a separate mesh from the same points, so the left and right
                    // filters show identical geometry.
                    RightHighHead_meshFilter.mesh = Render_Shearing(leftlow[0].D, head_stack);
                    RightHighHead_meshRenderer.material.color = new Color(yarn.r / 255.0f, yarn.g / 255.0f, yarn.b / 255.0f, 0.0f);
                }
            }

        }
        
        /// <summary>
        /// Joins the groups as left low, right head, left head, right low, giving CreateMesh four
        /// consecutive four-point groups, with -z as the cross-section's up axis.
        /// </summary>
        Mesh Render_Normal(float D, float head_stack) {
            // isLoop이 아닐 때
            List<Vector3> lerpPosition = new List<Vector3>();
            lerpPosition.Add(leftLowPos[0]);
            lerpPosition.Add(leftLowPos[1]);
            lerpPosition.Add(leftLowPos[2]);
            lerpPosition.Add(leftLowPos[3]);

            lerpPosition.Add(rightHeadPos[0]);
            lerpPosition.Add(rightHeadPos[1]);
            lerpPosition.Add(rightHeadPos[2]);
            lerpPosition.Add(rightHeadPos[3]);

            lerpPosition.Add(leftHeadPos[0]);
            lerpPosition.Add(leftHeadPos[1]);
            lerpPosition.Add(leftHeadPos[2]);
            lerpPosition.Add(leftHeadPos[3]);

            lerpPosition.Add(rightLowPos[0]);
            lerpPosition.Add(rightLowPos[1]);
            lerpPosition.Add(rightLowPos[2]);
            lerpPosition.Add(rightLowPos[3]);

            Vector3 upNormal = new Vector3(0, 0, -1);
            return CreateMesh(lerpPosition, D, upNormal, lerpPoint, head_stack);
        }
        /// <summary>
        /// Same sixteen points as Render_Normal, but with a -y up axis and lerpPoint/2 = 20 steps.
        /// At ten steps per group, only indices 0 to 7 (left low and right head) are swept, so the
        /// tube ends at high[1].p1.
        /// </summary>
        Mesh Render_Shearing(float D, float head_stack) {
            List<Vector3> lerpPosition = new List<Vector3>();
            lerpPosition.Add(leftLowPos[0]);
            lerpPosition.Add(leftLowPos[1]);
            lerpPosition.Add(leftLowPos[2]);
            lerpPosition.Add(leftLowPos[3]);

            lerpPosition.Add(rightHeadPos[0]);
            lerpPosition.Add(rightHeadPos[1]);
            lerpPosition.Add(rightHeadPos[2]);
            lerpPosition.Add(rightHeadPos[3]);

            lerpPosition.Add(leftHeadPos[0]);
            lerpPosition.Add(leftHeadPos[1]);
            lerpPosition.Add(leftHeadPos[2]);
            lerpPosition.Add(leftHeadPos[3]);

            lerpPosition.Add(rightLowPos[0]);
            lerpPosition.Add(rightLowPos[1]);
            lerpPosition.Add(rightLowPos[2]);
            lerpPosition.Add(rightLowPos[3]);

            Vector3 upNormal = new Vector3(0, -1, 0);

            return CreateMesh(lerpPosition, D, upNormal, lerpPoint/2, head_stack);
        }
        /// <summary>
        /// Flattens the path to one height. Each point keeps its x but takes y = leftLowPos[0].y,
        /// because the blend toward rightLowPos[0].y is multiplied by zero. The y step from its
        /// neighbour moves into depth as z = head_stack minus that step, with head_stack not scaled
        /// by ten here. For example, leftLowPos[0].y = 50, leftLowPos[1].y = 30 and head_stack = 2
        /// put the second point at z = -18.
        /// </summary>
        Mesh Render_LoopNap(float D, float head_stack) {
            //isLoop이 True일 때
            List<Vector3> lerpPosition = new List<Vector3>();
            lerpPosition.Add(leftLowPos[0]);
            //방백매의 경우 Loop이 항상 0번 방백매에만 있기 때문에 leftLowPos[0].y와 rightLowPos[0].y만 알면 전체를 구할 수 있음.
            lerpPosition.Add(new Vector3(leftLowPos[1].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (leftLowPos[0].y - leftLowPos[1].y)));
            lerpPosition.Add(new Vector3(leftLowPos[2].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (leftLowPos[1].y - leftLowPos[2].y)));
            lerpPosition.Add(new Vector3(leftLowPos[3].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (leftLowPos[2].y - leftLowPos[3].y)));

            lerpPosition.Add(new Vector3(rightHeadPos[0].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (rightHeadPos[0].y - leftLowPos[3].y)));
            lerpPosition.Add(new Vector3(rightHeadPos[1].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (rightHeadPos[1].y - rightHeadPos[0].y)));
            lerpPosition.Add(new Vector3(rightHeadPos[2].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (rightHeadPos[2].y - rightHeadPos[1].y)));
            lerpPosition.Add(new Vector3(rightHeadPos[3].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (rightHeadPos[3].y - rightHeadPos[2].y)));

            lerpPosition.Add(new Vector3(leftHeadPos[0].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (rightHeadPos[3].y - leftHeadPos[0].y)));
            lerpPosition.Add(new Vector3(leftHeadPos[1].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (leftHeadPos[0].y - leftHeadPos[1].y)));
            lerpPosition.Add(new Vector3(leftHeadPos[2].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (leftHeadPos[1].y - leftHeadPos[2].y)));
            lerpPosition.Add(new Vector3(leftHeadPos[3].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (leftHeadPos[2].y - leftHeadPos[3].y)));

            lerpPosition.Add(new Vector3(rightLowPos[0].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (rightLowPos[0].y - leftHeadPos[3].y)));
            lerpPosition.Add(new Vector3(rightLowPos[1].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (rightLowPos[1].y - rightLowPos[0].y)));
            lerpPosition.Add(new Vector3(rightLowPos[2].x, leftLowPos[0].y + (rightLowPos[0].y - leftLowPos[0].y) * 0, head_stack - (rightLowPos[2].y - rightLowPos[1].y)));
            lerpPosition.Add(new Vector3(rightLowPos[3].x, leftLowPos[0].y, head_stack - (rightLowPos[3].y - rightLowPos[2].y)));

            // This axis has length about 1.41, so both the side vector and the up offsets come out
            // about 1.41 times width2.
            Vector3 upNormal = new Vector3(0, -1, -1);

            return CreateMesh(lerpPosition, D, upNormal, lerpPoint, head_stack);
        }

        /// <summary>
        /// numPoints may be at most ten times the number of four-point groups in lerpPosition, or
        /// the indexing runs past the list. The result has numPoints+1 rings of four vertices, for
        /// example 164 vertices for 40 steps, capped at both ends.
        /// </summary>
        Mesh CreateMesh(List<Vector3> lerpPosition, float D, Vector3 upNormal, int numPoints, float head_stack)
        {
            Mesh mesh = new Mesh();
            mesh.Clear();

            // Screen.dpi is 0 where the platform can't tell it; the desktop's 96 stands in then.
            float width = 160f / (Screen.dpi > 0 ? Screen.dpi : 96f);
            // width2 is the half-size of the square cross-section. width only scales the sideways
            // shift below: 160 dpi gives 1, and 96 dpi gives about 1.67.
            float width2 = D * Common.CORRECTION_FACTOR;

            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            List<Vector2> uv = new List<Vector2>();

            // Caps the tube's start with the first ring, which the first pass adds at indices 0 to
            // 3.
            triangles.AddRange(new int[] { 2, 1, 0, 0, 3, 2 });
            for (int i = 0; i < numPoints; i++)
            {
                // The integer part of i/10 picks the group and the rest is t within it. For
                // example, i = 13 gives t1 = 0.3 and t2 = 0.4 on points 4 to 7, while i = 9 gives
                // t2 = 1.0 at the group's end.
                float t1 = (1.0f * i) / 10;
                float t2 = (1.0f * (i + 1)) / 10;
                //t 값이 0~경로를 가로지르므로 0에서 1사이로 값을 만들어줌.
                int _point = i / 10;
                t1 -= _point;
                t2 -= _point;

                Vector3 pos1 = DRMath.CalculateCubicBezierPoint(t1, lerpPosition[0+4*_point] * 0.01f, lerpPosition[1 + 4 * _point] * 0.01f, lerpPosition[2 + 4 * _point] * 0.01f, lerpPosition[3 + 4 * _point] * 0.01f);
                Vector3 pos2 = DRMath.CalculateCubicBezierPoint(t2, lerpPosition[0 + 4 * _point] * 0.01f, lerpPosition[1 + 4 * _point] * 0.01f, lerpPosition[2 + 4 * _point] * 0.01f, lerpPosition[3 + 4 * _point] * 0.01f);

                Vector3 dir = (pos2 - pos1);
                // If both samples coincide, Normalize yields a zero vector, side and up become
                // zero, and the ring flattens onto a line along upNormal.
                dir.Normalize();

                Vector3 side = Vector3.Cross(upNormal, dir);
                side *= width2;
                // up lies along side, not along upNormal, so it shifts the whole ring sideways by
                // width2/2*width.
                Vector3 up = side.normalized * (width2 / 2.0f) * width;

                Vector3 p1 = side + upNormal * width2 + up;
                Vector3 p2 = side + upNormal * -width2 + up;
                Vector3 p3 = -side + upNormal * width2 + up;
                Vector3 p4 = -side + upNormal * -width2 + up;

                int len = vertices.Count;

                Vector3[] v = { pos1 + p1, pos1 + p3, pos1 + p4, pos1 + p2 };
                vertices.AddRange(v);

                Vector2[] u = { new Vector2(0f, 0f), new Vector2(0f, 1.0f), new Vector2(1.0f, 1.0f), new Vector2(1.0f, 1.0f) };
                uv.AddRange(u);

                // These four quads join this ring (len..len+3) to the next one (len+4..len+7),
                // which the next pass or the closing ring below adds.
                int[] tObj = {
                    len + 6, len + 5, len + 1, len + 1, len + 2, len + 6,
                    len + 7, len + 3, len + 0, len + 0, len + 4, len + 7,
                    len + 1, len + 5, len + 4, len + 4, len + 0, len + 1,
                    len + 3, len + 7, len + 6, len + 6, len + 2, len + 3
                };

                triangles.AddRange(tObj);

                // The closing ring at pos2 gives the last quads their len+4..len+7 vertices, and
                // its cap seals the end.
                if (i == numPoints - 1)
                {
                    len = vertices.Count;

                    vertices.AddRange(new Vector3[] {
                        pos2+p1, pos2+p3, pos2+p4, pos2+p2
                    });
                    uv.AddRange(new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1.0f), new Vector2(1.0f, 1.0f), new Vector2(1.0f, 1.0f) });
                    triangles.AddRange(new int[] { len + 0, len + 1, len + 2, len + 2, len + 3, len + 0 });
                }
            }

            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = uv.ToArray();

            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            return mesh;
        }
    }
}
