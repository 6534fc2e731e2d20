// Replacement for ProjectMercury (written from the game's callers): the particle effect, a list of
// emitters reached by index or by name, and the particle itself.
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    /// <summary>
    /// One live particle. Inception is the owning emitter's clock when it was released; setting it
    /// back ages the particle out on the next update.
    /// </summary>
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Inception;
        public float Age;
        public Vector3 Colour;
        public float Opacity;
        public float Scale;
        public float Rotation;
    }

    /// <summary>
    /// A list of emitters that can also be reached by name. The name indexer gives null for an
    /// unknown name.
    /// </summary>
    public class EmitterCollection : List<Emitter>
    {
        public Emitter this[string name]
        {
            get { return Find(e => e.Name == name); }
        }
    }

    /// <summary>
    /// A particle effect: every call goes to each of its emitters. It is data: the content loader
    /// reads it from Content/&lt;name&gt;.xml with XmlSerializer (a &lt;ParticleEffect&gt; of
    /// &lt;Emitter&gt; elements), or makes an empty one.
    /// </summary>
    [XmlRoot("ParticleEffect")]
    public class ParticleEffect : EmitterCollection
    {
        public int ActiveParticlesCount
        {
            get
            {
                int count = 0;
                foreach (Emitter emitter in this)
                    count += emitter.ActiveParticlesCount;
                return count;
            }
        }

        public void LoadContent(ContentManager content)
        {
            foreach (Emitter emitter in this)
                emitter.LoadContent(content);
        }

        public void Initialise()
        {
            foreach (Emitter emitter in this)
                emitter.Initialise();
        }

        public void Trigger(Vector2 position)
        {
            foreach (Emitter emitter in this)
                emitter.Trigger(position);
        }

        public void Update(float deltaSeconds)
        {
            foreach (Emitter emitter in this)
                emitter.Update(deltaSeconds);
        }
    }
}
