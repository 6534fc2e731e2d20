// Replacement for Farseer Physics 2.x (written from the game's callers): controllers apply their
// forces at the start of each step (the springs and the water's fluid drag).
namespace FarseerGames.FarseerPhysics.Controllers
{
    public abstract class Controller
    {
        internal bool IsDisposed { get; private set; }

        /// <summary>The simulator drops the controller at its next step.</summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        internal abstract void Update(PhysicsSimulator simulator, float dt);
    }
}
