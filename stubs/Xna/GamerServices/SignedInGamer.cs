// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.GamerServices): SignedInGamer, named by the network code.
// No gamer ever signs in.
namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class SignedInGamer
    {
        private SignedInGamer()
        {
        }

        public PlayerIndex PlayerIndex { get; }
    }
}
