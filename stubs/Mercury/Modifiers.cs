// Replacement for ProjectMercury (written from the game's callers): the modifiers an emitter runs
// on each live particle every update, from the particle's age (0 at release, 1 at death).
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
    [XmlInclude(typeof(OpacityModifier))]
    [XmlInclude(typeof(ScaleModifier))]
    [XmlInclude(typeof(GravityModifier))]
    public abstract class Modifier
    {
        public abstract void Process(float deltaSeconds, Particle particle);
    }

    /// <summary>Fades from Initial to Ultimate opacity over the particle's life.</summary>
    public class OpacityModifier : Modifier
    {
        public float Initial = 1f;
        public float Ultimate;

        public override void Process(float deltaSeconds, Particle particle)
        {
            particle.Opacity = MathHelper.Lerp(Initial, Ultimate, particle.Age);
        }
    }

    /// <summary>Grows or shrinks from Initial to Ultimate size (pixels) over the particle's life.</summary>
    public class ScaleModifier : Modifier
    {
        public float Initial = 8f;
        public float Ultimate = 8f;

        public override void Process(float deltaSeconds, Particle particle)
        {
            particle.Scale = MathHelper.Lerp(Initial, Ultimate, particle.Age);
        }
    }

    /// <summary>Accelerates the particle by Gravity (pixels per second squared).</summary>
    public class GravityModifier : Modifier
    {
        public Vector2 Gravity;

        public override void Process(float deltaSeconds, Particle particle)
        {
            particle.Velocity += Gravity * deltaSeconds;
        }
    }
}
