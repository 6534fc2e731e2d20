using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using Microsoft.Xna.Framework;

namespace PeldaTix.Physics
{
    /// <summary>
    /// The water of a level: a fluid drag controller over the rectangle of a water brush. Engine
    /// adds to it the geoms of the entities and movable brushes that can float; the brush's own
    /// geom only marks bodies as in the water.
    /// </summary>
    public class WaterModel
    {
        public FluidDragController FluidDragController;

        /// <summary>
        /// position is the brush's top-left corner, so the water reaches width to the right and
        /// height down from it. At this density a body floats when it weighs less than 0.01 per
        /// square unit: a 50 by 50 box of mass 20 floats, the 100 mass player sinks slowly.
        /// </summary>
        public void Initialize(PhysicsSimulator physicsSimulator, Vector2 position, float width, float height)
        {
            Vector2 min = position;
            Vector2 max = position + new Vector2(width, height);
            AABB container = new AABB(ref min, ref max);

            FluidDragController = new FluidDragController();
            FluidDragController.Initialize(container, 0.01f, 2f, 2f);
            physicsSimulator.Add(FluidDragController);
        }
    }
}
