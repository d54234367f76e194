namespace DoubleRaschel
{
    /// <summary>
    /// Which side of the fabric is shown. Nothing sets it, so it stays at ALL, the only state in
    /// which HEAD builds its meshes.
    /// </summary>
    public static class TREATMENT
    {
        public enum TREATEMENT_SIDE
        {
            none,
            ALL,
            FRONT,
            BACK,
        }

        public static TREATEMENT_SIDE sideState = TREATEMENT_SIDE.ALL;
    }
}
