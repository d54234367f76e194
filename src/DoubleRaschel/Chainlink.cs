using System.Collections.Generic;

namespace DoubleRaschel
{
    /// <summary>
    /// 사슬콧
    /// </summary>
    public class Chainlink
    {
        public int index;
        public int autocalc;
        public List<Course> courseList = new List<Course>();

        /// <summary>
        /// 코스 선형 배열 관점에서 코스를 얻어오는 함수.
        /// </summary>
        /// <param name="index">코스 인덱스</param>
        public Course GetCourseClamp(int index)
        {
            // The index wraps in both directions. With 4 courses, -1 gives 3 and 5 gives 1. An
            // empty list throws on the modulo by zero.
            index %= courseList.Count;
            if(index < 0)
            {
                index += courseList.Count;
            }

            return courseList[index];
        }
    }

    public class Chainlinks
    {
        public int courseCount;
        public int chainlinkCount;
        public List<Chainlink> list_Chainlink = new List<Chainlink>();
    }
}
