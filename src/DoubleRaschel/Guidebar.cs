/*
 * Bar holds one guide bar's settings and its threading list, with its face chosen from a text
 * value. Guidebar keeps bars in separate front, pile and back lists and builds two draw-entry
 * lists, one per fabric side, from them. The expected order is to fill the source lists, call
 * OrderingBar, then read entries through GetDrawEntries or GetDrawEntry. Clear empties only the
 * draw-entry lists, so the source lists survive and OrderingBar can rebuild from them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DoubleRaschel
{
    /// <summary>
    /// 가이드바
    /// </summary>
    public class Bar
    {
        public int index;
        public BarFace face;
        public int xStart;
        public int chainlink;
        public int count;

        public List<Threading> threadingList = new List<Threading>();

        /// <summary>
        /// 문자열을 인자로 바의 반향을 설정하는 함수
        /// </summary>
        /// <param name="value">바의 방향을 나타내는 문자열</param>
        public void SetBarFace(string value)
        {
            // Matching is exact and case-sensitive; any other string, such as "Front" or null,
            // leaves face at its previous value.
            switch(value)
            {
                case "front":
                    face = BarFace.FaceFront;
                    break;
                case "pile":
                    face = BarFace.FacePile;
                    break;
                case "back":
                    face = BarFace.FaceBack;
                    break;
            }
        }
    }

    public class Guidebar
    {
        public List<Bar> frontbarList;
        public List<Bar> pilebarList;
        public List<Bar> backbarList;

        //가이드바에 달린 바늘 개수.
        public int needle_front;
        public int needle_back;
        public int needle_pile;

        public int complete_needle_front;
        public int complete_needle_pile;
        public int complete_needle_back;

        #region Draw 순서를 고려한 Wale 기준으로 배열 가이드 바 리스트

        /// <summary>
        /// Filled only by OrderingBar. There is no pile draw list: pile bars are split between
        /// these two lists.
        /// </summary>
        private List<Bar> listDrawEntry_Front = new List<Bar>();
        private List<Bar> listDrawEntry_Back = new List<Bar>();        

        #endregion


        /// <summary>
        /// Any face value that matches no case falls back to the front list rather than returning
        /// null.
        /// </summary>
        public List<Bar> GetBarList(BarFace barFace)
        {
            switch(barFace)
            {
                case BarFace.FaceFront:
                    return this.frontbarList;
                case BarFace.FaceBack:
                    return this.backbarList;
                case BarFace.FacePile:
                    return this.pilebarList;
            }

            //이쪽으로 오면 안 될텐데.
            return this.frontbarList; 
        }

        public Guidebar()
        {
            this.frontbarList = new List<Bar>();
            this.pilebarList = new List<Bar>();
            this.backbarList = new List<Bar>();
        }

        /// <summary>
        /// An out-of-range index returns null instead of throwing: with 3 entries, index 3 or -1
        /// gives null. Callers must check for null.
        /// </summary>
        public Bar GetDrawEntry(BarFace face, int index)
        {
            List<Bar> list = this.GetDrawEntries(face);
            int count = list.Count;
            if (index < 0 || index >= count)
            {
                return null;
            }

            return list[index];
        }

        /// <summary>
        /// Pile has no draw list of its own, so FacePile, like any unmatched face, gets the front
        /// list.
        /// </summary>
        public List<Bar> GetDrawEntries(BarFace face)
        {
            switch(face)
            {
                case BarFace.FaceFront:
                    return this.listDrawEntry_Front;
                case BarFace.FaceBack:
                    return this.listDrawEntry_Back;
            }

            return this.listDrawEntry_Front;
        }

        /// <summary>
        /// Appends without clearing, so calling it twice without Clear in between puts every bar in
        /// the draw lists twice.
        /// </summary>
        public void OrderingBar()
        {
            int pile_count = this.pilebarList.Count;
            int front_count = this.frontbarList.Count;
            int back_count = this.backbarList.Count;

            // Pile bars alternate between the sides and come before the front or back bars in each
            // list. With 5 pile bars, pile_count/2 is 2, so bars 0 and 2 go to the front, bars 1
            // and 3 go to the back, and bar 4 is not added.
            for(int i=0; i<pile_count/2; i++)
            {
                this.listDrawEntry_Front.Add(this.pilebarList[i * 2]);
                this.listDrawEntry_Back.Add(this.pilebarList[i * 2 + 1]);
            }

            for(int i=0; i<front_count; i++)
            {
                this.listDrawEntry_Front.Add(this.frontbarList[i]);
            }

            for(int i=0; i<back_count;i++)
            {
                this.listDrawEntry_Back.Add(this.backbarList[i]);
            }
        }

        /// <summary>
        /// Only the draw-entry lists are emptied; frontbarList, pilebarList and backbarList keep
        /// their bars.
        /// </summary>
        public void Clear()
        {
            this.listDrawEntry_Front.Clear();
            this.listDrawEntry_Back.Clear();
        }
    }
}
