namespace LoopPuzzle
{
    /// <summary>
    /// BreakRoute に渡す向き (0:右, 1:左, 2:下, 3:上)
    /// </summary>
    public static class MakeRoute
    {
        public const int lkRight = 0;
        public const int lkLeft = 1;
        public const int lkDown = 2;
        public const int lkUp = 3;
    }
}
