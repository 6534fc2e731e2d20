// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): game components and their collection.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }
        void Update(GameTime gameTime);
    }

    public interface IDrawable
    {
        bool Visible { get; }
        int DrawOrder { get; }
        void Draw(GameTime gameTime);
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        private bool enabled = true;

        public GameComponent(Game game)
        {
            Game = game;
        }

        public Game Game { get; private set; }

        public bool Enabled
        {
            get { return enabled; }
            // No EnabledChanged event is raised here, unlike XNA's setter.
            set { enabled = value; }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Game != null)
            {
                Game.Components.Remove(this);
            }
        }
    }

    public class DrawableGameComponent : GameComponent, IDrawable
    {
        private bool contentLoaded;

        public DrawableGameComponent(Game game)
            : base(game)
        {
            Visible = true;
        }

        /// <summary>
        /// Visible and DrawOrder are plain properties in this stub, while XNA raises VisibleChanged
        /// and DrawOrderChanged when they change.
        /// </summary>
        public bool Visible { get; set; }

        public int DrawOrder { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        /// <summary>As in XNA, initializing a drawable component loads its content.</summary>
        public override void Initialize()
        {
            base.Initialize();
            if (!contentLoaded && GraphicsDevice != null)
            {
                contentLoaded = true;
                LoadContent();
            }
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && contentLoaded)
            {
                contentLoaded = false;
                UnloadContent();
            }
            base.Dispose(disposing);
        }
    }

    public class GameComponentCollectionEventArgs : EventArgs
    {
        public GameComponentCollectionEventArgs(IGameComponent gameComponent)
        {
            GameComponent = gameComponent;
        }

        public IGameComponent GameComponent { get; private set; }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        public event EventHandler<GameComponentCollectionEventArgs> ComponentAdded;

        /// <summary>
        /// This stub accepts the same component twice and raises no ComponentRemoved on removal,
        /// unlike XNA, which throws ArgumentException on a duplicate add and raises
        /// ComponentRemoved.
        /// </summary>
        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            if (ComponentAdded != null)
            {
                ComponentAdded(this, new GameComponentCollectionEventArgs(item));
            }
        }
    }

    public class GameServiceContainer : IServiceProvider
    {
        private readonly System.Collections.Generic.Dictionary<Type, object> services = new System.Collections.Generic.Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            services.Add(type, provider);
        }

        public object GetService(Type type)
        {
            object provider;
            return services.TryGetValue(type, out provider) ? provider : null;
        }
    }
}
