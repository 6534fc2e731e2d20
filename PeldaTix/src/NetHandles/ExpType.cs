namespace PeldaTix.NetHandles
{
    /// <summary>
    /// Named values for FireType.explosiontype, matching the explosion effects that
    /// CapsizedGame.ProjectileExplode picks by number.
    /// </summary>
    public static class ExpType
    {
        public const int GasBag = 5;
    }
}
