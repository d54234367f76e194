/*
 * Holds the legs and heads drawn at one position, together with position, usage and layer key
 * data. Render_Head, Render_Leg and Render_SLeg find the given object by reference in their list
 * and forward the geometry to it. An object missing from the list is not drawn, and one listed
 * twice is drawn twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DoubleRaschel{
// 바늘 겹치는거 방지하려고 넣어주는 변수
    public class OctopusData {
        public int Layer;
        public int curKeyX, curKeyY;
        public int nextKeyX, nextKeyY;
    }

    public class Octopus : MonoBehaviour {
        public float posX, posY;
        public bool used;
        // 하나의 바늘에 하나의 Octopus Gameobject로 구연되지만, 한 바늘에 두 layer가 term한 shogging이 있을 수 있으므로 List로 구성해준다.
        public List<OctopusData> datas = new List<OctopusData>();

        public List<LEG> ListOfLeg = new List<LEG>(); // 쿠퍼 스티치
        public List<MLEG> ListOfMLeg = new List<MLEG>();
        public List<SLEG> ListOfSLeg = new List<SLEG>();

        public List<HEAD> ListOfHead= new List<HEAD>();

        public bool hasHead;

        public bool bRaised;
        /// <summary>
        /// While bRaised is set, heads on layer 0 are skipped and keep their previous mesh.
        /// </summary>
        public void Render_Head(HEAD head, List<LINE3D> high, List<LINE3D> leftmid, List<LINE3D> rightmid, List<LINE3D> leftlow, List<LINE3D> rightlow, float head_stack) {
            for (int i = 0; i < ListOfHead.Count; i++) {
                if (head == ListOfHead[i]) {
                    if (bRaised == false || head.Layer != 0) {
                        ListOfHead[i].Render(high, leftmid, rightmid, leftlow, rightlow, head_stack);
                    }
                }
            }
        }
        /// <summary>
        /// Initialize rebuilds the matching leg's mesh and colour on every call.
        /// </summary>
        public void Render_Leg(LEG leg, List<LINE3D> lines, float layer, BarFace barFace) {
            for (int i = 0; i < ListOfLeg.Count; i++) {
                if (leg == ListOfLeg[i]) {
                    ListOfLeg[i].Initialize(lines, layer, barFace);
                }
            }
        }
        public void Render_SLeg(SLEG Sleg, List<LINE3D> lines, float layer, BarFace barFace) {
            for (int i = 0; i < ListOfSLeg.Count; i++) {
                if (Sleg == ListOfSLeg[i]) {
                    ListOfSLeg[i].Initialize(lines, layer, barFace);
                }
            }
        }


        // this variable is used for treatment
        public float head_wideness;
        public float plusX, plusY;

        public int tension;
    }
}
