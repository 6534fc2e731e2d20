// Replacement for Farseer Physics 2.x (written from the game's callers): the factories that make
// bodies, geoms, joints and springs and add them to a simulator.
using System;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Factories
{
    public class BodyFactory
    {
        public static readonly BodyFactory Instance = new BodyFactory();

        private BodyFactory()
        {
        }

        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            Body body = new Body();
            body.Mass = mass;
            body.MomentOfInertia = mass * (width * width + height * height) / 12;
            body.width = width;
            body.height = height;
            physicsSimulator.Add(body);
            return body;
        }

        /// <summary>The vertices are in the body's own coordinates; width and height are their bounds.</summary>
        public Body CreatePolygonBody(PhysicsSimulator physicsSimulator, Vertices vertices, float mass)
        {
            Body body = new Body();
            body.Mass = mass;
            body.MomentOfInertia = Polygon.Inertia(vertices, mass);
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (Vector2 v in vertices)
            {
                left = Math.Min(left, v.X);
                top = Math.Min(top, v.Y);
                right = Math.Max(right, v.X);
                bottom = Math.Max(bottom, v.Y);
            }
            body.width = right - left;
            body.height = bottom - top;
            physicsSimulator.Add(body);
            return body;
        }
    }

    public class GeomFactory
    {
        public static readonly GeomFactory Instance = new GeomFactory();

        private GeomFactory()
        {
        }

        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height)
        {
            Vertices vertices = new Vertices();
            vertices.Add(new Vector2(-width / 2, -height / 2));
            vertices.Add(new Vector2(width / 2, -height / 2));
            vertices.Add(new Vector2(width / 2, height / 2));
            vertices.Add(new Vector2(-width / 2, height / 2));
            return CreatePolygonGeom(physicsSimulator, body, vertices, 0);
        }

        /// <summary>
        /// The vertices (a convex polygon) are in the body's own coordinates. collisionGridCellSize
        /// is not used: every geom is tested as a polygon.
        /// </summary>
        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, float collisionGridCellSize)
        {
            Geom geom = new Geom(body, vertices);
            physicsSimulator.Add(geom);
            return geom;
        }

        /// <summary>A polygon of numberOfEdges vertices on the ellipse.</summary>
        public Geom CreateEllipseGeom(PhysicsSimulator physicsSimulator, Body body, float xRadius, float yRadius, int numberOfEdges)
        {
            Vertices vertices = new Vertices();
            for (int i = 0; i < numberOfEdges; i++)
            {
                double angle = 2 * Math.PI * i / numberOfEdges;
                vertices.Add(new Vector2(xRadius * (float)Math.Cos(angle), yRadius * (float)Math.Sin(angle)));
            }
            return CreatePolygonGeom(physicsSimulator, body, vertices, 0);
        }
    }

    public class JointFactory
    {
        public static readonly JointFactory Instance = new JointFactory();

        private JointFactory()
        {
        }

        /// <summary>Pins the body at the world point anchor, where it may turn.</summary>
        public FixedRevoluteJoint CreateFixedRevoluteJoint(PhysicsSimulator physicsSimulator, Body body, Vector2 anchor)
        {
            FixedRevoluteJoint joint = new FixedRevoluteJoint(body, anchor);
            physicsSimulator.Add(joint);
            return joint;
        }
    }

    public class SpringFactory
    {
        public static readonly SpringFactory Instance = new SpringFactory();

        private SpringFactory()
        {
        }

        /// <summary>bodyAttachPoint is in the body's coordinates; the rest length starts at the current distance.</summary>
        public FixedLinearSpring CreateFixedLinearSpring(PhysicsSimulator physicsSimulator, Body body, Vector2 bodyAttachPoint, Vector2 worldAttachPoint, float springConstant, float dampingConstant)
        {
            FixedLinearSpring spring = new FixedLinearSpring(body, bodyAttachPoint, worldAttachPoint, springConstant, dampingConstant);
            physicsSimulator.Add(spring);
            return spring;
        }
    }

    public class ControllerFactory
    {
        public static readonly ControllerFactory Instance = new ControllerFactory();

        private ControllerFactory()
        {
        }

        /// <summary>The attach points are in each body's coordinates; the rest length starts at the current distance.</summary>
        public LinearSpring CreateLinearSpring(PhysicsSimulator physicsSimulator, Body body1, Vector2 attachPoint1, Body body2, Vector2 attachPoint2, float springConstant, float dampingConstant)
        {
            LinearSpring spring = new LinearSpring(body1, attachPoint1, body2, attachPoint2, springConstant, dampingConstant);
            physicsSimulator.Add(spring);
            return spring;
        }

        public FixedLinearSpring CreateFixedLinearSpring(PhysicsSimulator physicsSimulator, Body body, Vector2 bodyAttachPoint, Vector2 worldAttachPoint, float springConstant, float dampingConstant)
        {
            return SpringFactory.Instance.CreateFixedLinearSpring(physicsSimulator, body, bodyAttachPoint, worldAttachPoint, springConstant, dampingConstant);
        }
    }
}
