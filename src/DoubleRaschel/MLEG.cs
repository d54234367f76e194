/*
 * Plain data holder for a leg's ratio, yarn, link and state.
 */
using UnityEngine;

namespace DoubleRaschel{
    public class MLEG{
        public int ratio;
        public Yarn yarn;
        public POINT link;
        public LEG_STATE ls;
        public MLEG() {

        }
    }
}
