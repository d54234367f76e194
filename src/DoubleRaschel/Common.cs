namespace DoubleRaschel
{
    public static class Common
    {
        /// <summary>
        /// 1cm = 41dot
        /// </summary>
        public const int DOT_PER_CM = 41;

        /// <summary>
        /// 벤딩 되는 부분의 떨림 현상을 방지하기 위한 루프 횟수.
        /// </summary>
        public const int COUNT_SHEARING = 25;

        /// <summary>
        /// Shared mutable state. The UI panel sets these, and they are passed to the simulation
        /// context on rebuild.
        /// </summary>
        public static int COUNT_REPEAT_X = 1;
        public static int COUNT_REPEAT_Y = 1;

        public static int PILE_HEIGHT = 10;
        public static float PILE_CORRECTION_FACTOR = 20.0f;

        /// <summary>
        /// 실 1가닥 뜨개질 모드.
        /// </summary>
        public static bool IS_ONE_LOOP = false;

        public static float CORRECTION_FACTOR = 0.001f;

        public const float TRANSPARENT_CORRECTION_FACTOR = 0.1f;
    }
}
