/*
 * Declares screen-manager hooks called before and after an update, a message display that is also
 * drawable and updateable, and the four transition states a screen passes through.
 */
using PeldaTix.Capsized;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix.NewMenu
{
    public interface ScreenManagerObserver
    {
        void PreUpdate(GameTime gameTime);
        void PostUpdate(GameTime gameTime);
    }

    interface IMessageDisplay : IDrawable, IUpdateable
    {
        void ShowMessage(string message, params object[] parameters);
    }

    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
