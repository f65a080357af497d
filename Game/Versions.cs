/// <summary> Save-format versions. </summary>
public static class Versions
{
    public static class GameState
    {
        /// <summary> First state version with the claim-reset fix-up; new states start at it. </summary>
        public const int CLAIM_RESET_FIXUP_0 = 1;
    }
}
