/*
 * Builds and colours a leg's tube mesh. Initialize stores the bar face, then CreateMesh takes four
 * control points from the first three lines and sweeps a square cross-section through five steps
 * along the curve they define. Which points are used, and at what depth, depends on isPile,
 * TREATMENT.sideState, the grandparent object's name, the project type and the bar face. Where no
 * case matches, all four points stay at the origin. The ring and triangle layout is the same as
 * the head mesh's.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DoubleRaschel {
    public class LEG : MonoBehaviour
    {
        public int Layer;
        public Yarn yarn;
        public POINT link;
        public LEG_STATE ls;
        public LEG_TYPE lt;
        public int ratio;
        public bool isTransParent;
        public bool isTreated;


        [SerializeField]
        MeshFilter meshFilter;
        [SerializeField]
        MeshRenderer meshRenderer;

        public bool isPile;

        BarFace barFace;

        /// <summary>
        /// Alpha is 1 - yarn.transparency + Common.TRANSPARENT_CORRECTION_FACTOR, so transparency
        /// 0.3 gives 0.7 plus the correction. isTransParent then replaces the colour with alpha 0.
        /// </summary>
        public void Initialize(List<LINE3D> lines, float layer, BarFace barFace)
        {
            this.barFace = barFace;

            meshFilter.mesh = CreateMesh(lines, 5, layer);
            meshRenderer.material.color = new Color(yarn.r / 255.0f, yarn.g / 255.0f, yarn.b / 255.0f,1- yarn.transparency + Common.TRANSPARENT_CORRECTION_FACTOR);
            if (isTransParent) {
                meshRenderer.material.color = new Color(yarn.r / 255.0f, yarn.g / 255.0f, yarn.b / 255.0f, 0.0f);
            }
        }

        /// <summary>
        /// Needs at least three lines, and width2 comes from lines[0].D alone.
        /// </summary>
        Mesh CreateMesh(List<LINE3D> lines, int numPoints, float layer)
        {
            Mesh mesh = new Mesh();
            mesh.Clear();

            // Screen.dpi is 0 where the platform can't tell it; the desktop's 96 stands in then.
            float width = 160f / (Screen.dpi > 0 ? Screen.dpi : 96f);
            float width2 = lines[0].D * Common.CORRECTION_FACTOR;

            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            List<Vector2> uv = new List<Vector2>();
            Vector3 upNormal = new Vector3(0, 0, -1);

            Vector3 pos1= Vector3.zero, pos2= Vector3.zero,pos3 = Vector3.zero,pos4 = Vector3.zero;
            // A non-pile leg lies at z = layer*10 through lines[0].p1, lines[1].p1, lines[2].p1
            // and lines[2].p2. Under FRONT or BACK, only legs whose grandparent is named "Front"
            // or "Back" get these points, and the object must have a grandparent.
            if (!isPile)
            {
                upNormal = new Vector3(0, 0, -1);

                if (TREATMENT.sideState == TREATMENT.TREATEMENT_SIDE.ALL)
                {
                    pos1 = new Vector3(lines[0].p1x, lines[0].p1y, layer * 10);
                    pos2 = new Vector3(lines[1].p1x, lines[1].p1y, layer * 10);
                    pos3 = new Vector3(lines[2].p1x, lines[2].p1y, layer * 10);
                    pos4 = new Vector3(lines[2].p2x, lines[2].p2y, layer * 10);
                }
                else if (TREATMENT.sideState == TREATMENT.TREATEMENT_SIDE.FRONT)
                {
                    if (transform.parent.parent.gameObject.name == "Front")
                    {
                        pos1 = new Vector3(lines[0].p1x, lines[0].p1y, layer * 10);
                        pos2 = new Vector3(lines[1].p1x, lines[1].p1y, layer * 10);
                        pos3 = new Vector3(lines[2].p1x, lines[2].p1y, layer * 10);
                        pos4 = new Vector3(lines[2].p2x, lines[2].p2y, layer * 10);
                    }
                }
                else if (TREATMENT.sideState == TREATMENT.TREATEMENT_SIDE.BACK)
                {
                    if (transform.parent.parent.gameObject.name == "Back")
                    {
                        pos1 = new Vector3(lines[0].p1x, lines[0].p1y, layer * 10);
                        pos2 = new Vector3(lines[1].p1x, lines[1].p1y, layer * 10);
                        pos3 = new Vector3(lines[2].p1x, lines[2].p1y, layer * 10);
                        pos4 = new Vector3(lines[2].p2x, lines[2].p2y, layer * 10);
                    }
                }
            }
            else
            {
                // For Jacquard projects no points are set, so a pile leg keeps zero points and the
                // -z up axis.
                if (ProgramManager.mgr.simulation.project.environment.type != ProjectType.ProjectJacquard)
                {
                    // 털 실이 거꾸로 뽑히지 않도록 위쪽 방향을 -y로 지정
                    upNormal = new Vector3(0, -1, 0);
                    // The faces tilt in opposite directions. FaceFront starts at z = 0 and ends at
                    // layer*10, FaceBack does the reverse, and any other face leaves the points at
                    // zero.
                    if (barFace == BarFace.FaceFront)
                    {
                        pos1 = new Vector3(lines[0].p1x, lines[0].p1y, layer * 0);
                        pos2 = new Vector3(lines[1].p1x, lines[1].p1y, layer * 0);
                        // The third point is pulled 10 lower to give the pile its dip.
                        pos3 = new Vector3(lines[2].p1x, lines[2].p1y - 10, layer * 10);
                        pos4 = new Vector3(lines[2].p2x, lines[2].p2y, layer * 10);
                    }
                    else if (barFace == BarFace.FaceBack)
                    {
                        pos1 = new Vector3(lines[0].p1x, lines[0].p1y, layer * 10);
                        pos2 = new Vector3(lines[1].p1x, lines[1].p1y, layer * 10);
                        pos3 = new Vector3(lines[2].p1x, lines[2].p1y - 10, layer * 0);
                        pos4 = new Vector3(lines[2].p2x, lines[2].p2y, layer * 0);
                    }
                }

                if (TREATMENT.sideState != TREATMENT.TREATEMENT_SIDE.ALL)
                {
                    // Thickness is divided by filaments/10: 20 filaments halve width2, 10 leave it
                    // unchanged, 5 double it, and 0 makes the divisor zero.
                    width2 /= yarn.filaments * 0.1f;
                }
            }

            triangles.AddRange(new int[] { 2, 1, 0, 0, 3, 2 });
            for (int i = 0; i < numPoints; i++)
            {
                // Five steps give t = 0, 0.2, and so on up to 1 over the single curve.
                float t1 = i * 1.0f / numPoints ;
                float t2 = (i + 1.0f) / numPoints;

                Vector3 pos5 = DRMath.CalculateCubicBezierPoint(t1, pos1 * 0.01f, pos2 * 0.01f, pos3 * 0.01f, pos4 * 0.01f);
                Vector3 pos6 = DRMath.CalculateCubicBezierPoint(t2, pos1 * 0.01f, pos2 * 0.01f, pos3 * 0.01f, pos4 * 0.01f);

                Vector3 dir = (pos6 - pos5);
                dir.Normalize();

                Vector3 side = Vector3.Cross(upNormal, dir);
                side *= width2;
                Vector3 up = side.normalized * (width2 / 2.0f) * width;

                Vector3 p1 = side + upNormal * width2 + up;
                Vector3 p2 = side + upNormal * -width2 + up;
                Vector3 p3 = -side + upNormal * width2 + up;
                Vector3 p4 = -side + upNormal * -width2 + up;

                int len = vertices.Count;

                Vector3[] v = { pos5 + p1, pos5 + p3, pos5 + p4, pos5 + p2 };
                vertices.AddRange(v);

                Vector2[] u = { new Vector2(0f, 0f), new Vector2(0f, 1.0f), new Vector2(1.0f, 1.0f), new Vector2(1.0f, 1.0f) };
                uv.AddRange(u);

                // As in the head mesh, these quads reach the next ring, len+4..len+7, which the
                // next pass or the final closing ring supplies.
                int[] tObj = {  len + 6, len + 5, len + 1, len + 1, len + 2, len + 6,
                                len + 7, len + 3, len + 0, len + 0, len + 4, len + 7,
                                len + 1, len + 5, len + 4, len + 4, len + 0, len + 1,
                                len + 3, len + 7, len + 6, len + 6, len + 2, len + 3 };
                triangles.AddRange(tObj);

                if (i == numPoints - 1)
                {
                    len = vertices.Count;

                    vertices.AddRange(new Vector3[] {pos6+p1, pos6+p3, pos6+p4, pos6+p2});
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
