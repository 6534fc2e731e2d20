using System;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics;

namespace PeldaTix
{
    /// <summary>
    /// Saved description of a level: its brushes, its entities and the player state at the
    /// checkpoint.
    /// </summary>
    [Serializable]
    public struct LevelData
    {
        public string levelname;
        public Vector3 ambientlight;
        public bool FlashLight;
        public string ambientsound;
        public string levelobjective;
        public string levelobjective2;
        public Vector2 WorldGravity;
        public Vector2 camerastart;
        public string track;
        public float height;
        public float width;
        public int number;
        public int maxbots;
        public BrushData[] Brushes;
        public EntData[] Entities;
        public bool jetpackrecharge;
        public string CollisionFile;
        public bool checkpoint;
        /// <summary>
        /// fuel, the ammo fields, seconds and the counters store player progress so a level can
        /// resume from a checkpoint.
        /// </summary>
        public float fuel;
        public float ammo2;
        public float ammo3;
        public float ammo4;
        public float ammo5;
        public float ammo6;
        public double seconds;
        public int currentKills;
        public int shippartsGot;
        public int shipmatesGot;
        public int brainsGot;
        public int supplycratesGot;
        public int tribalsGot;
        public int priestsGot;
        public int heavyguardsGot;
        public int endbossesGot;
    }
    [Serializable]
    public struct BrushData
    {
        public string Texture;
        public float width;
        public float height;
        public float x;
        public float y;
        public Vector4 color;
        /// <summary>
        /// Several of these flags are stored as float rather than bool, so the level format must
        /// keep those types.
        /// </summary>
        public float solid;
        public float movable;
        public float staticview_y;
        public float staticview_x;
        public float mass;
        public Vector2 MoveTo;
        public float rotation;
        public float health;
        public bool tiled;
        public bool ignoregravity;
        public float RestitutionCoefficient;
        public float attachedtoworld;
        public bool norotate;
        public bool texturegeom;
        public bool foreground;
        public bool water;
        public float hurt;
        public Vector2 TextureOffsetSpeed;
        public bool light;
        public float push;
        public Vector2 JointPosition;
        public string type;
        public string collisiontype;
        public bool memorymanage;
    }
    [Serializable]
    public struct EntData
    {
        public string Classname;
        public float x;
        public float y;
        public string type;
        public string type2;
        public float rotation;
        public float health;
    }

    /// <summary>
    /// Unlike the records above, this is not marked Serializable, and it holds a Texture2D
    /// reference.
    /// </summary>
    public struct FireType
    {
        public bool Enabled;
        public Texture2D projTexture;
        public bool noammo;
        public bool selfdamage;
        public float mintofire;
        public bool fullbright; //Set if it should be drawn in additive blending

        public string WeaponCue;

        public string FireSound;
        public string FireSound2;
        public string FireSound3;//Only used for the flamethrower
        public string ExplodeSound;
        public string FlyingSound;

        /// <summary>
        /// Delay in seconds added to the current time after each shot to set the next allowed shot.
        /// </summary>
        public double NextFire;

        public int explosiontype;
        public int muzzleflashtype;

        public int numberof; //How many projectiles to fire at a time(within that spread)
        public float RestitutionCoefficient;
        /// <summary>
        /// Maximum random rotation either way added to each projectile's firing angle.
        /// </summary>
        public float spread;
        public float width;
        public float height;//Dimension of the projectile
        public float mass;
        public float fireforce; //Newton force applied to projectile
        public float expdamage; //how much damage it does on explosion
        public float expforce; //how much force it blows stuff away in explosion
        public float expsize;
        public float ShotOffset;

        public bool ignoregravity;
        public bool ignoreBrushes;//Will ignore clientside and serverside collision from brushes but not from enemies
        public bool dieonimpact; //Disappears for anything except weapons
        public bool noShielding;
        public bool explodefirstimpact;
        public bool bounceOnWall;
        public bool explodeafterlifetime;
        public bool explodeonenemy;
        public bool stickonimpact;

        public float lifetime;
        public float lifetime_random;

        public float recoilmultiplier;

        public float trailtype;
        public float soundtype; //Needed for sounds, since some sounds need to be played only serverside

        public bool isHook;
        public bool isGravityGun;
        public bool isSuperHook;
        public bool onlyone;//Will not spawn multiple grenades on key hit
        public bool Charged;

        public bool guiding;
        public bool homing;

        public bool camerafollow;

        public int burstfire;//How much bullets are fired at a single time
        public double NextBurst;//How much time between next burst

        public bool railgunfire;
        public bool crazyrocket;
        public bool nodraw;
        public bool isShield;
        public bool semiauto;

        public bool clusterbomb;

        public bool noplayerhurt;

        public bool isBFG;

        public bool diewithsecondary;

        public bool FlamerBlue;
        public bool FlamerGreen;

        public bool dontcount;

        /// <summary>
        /// Collision categories some entities give their geoms or test other geoms against. Player
        /// and Cult are the enemies' Cat9, which the EndBoss and the floaters set on themselves;
        /// Bullet is Cat30, the category of nanobots and of everything the line-of-sight checks
        /// look through; Generic2 is Cat29, the category of crates, vases and reactors.
        /// </summary>
        public static class GroupTypes
        {
            public const CollisionCategory Player = CollisionCategory.Cat9;
            public const CollisionCategory Bullet = CollisionCategory.Cat30;
            public const CollisionCategory Generic2 = CollisionCategory.Cat29;
            public const CollisionCategory Cult = CollisionCategory.Cat9;
        }
    }
}
