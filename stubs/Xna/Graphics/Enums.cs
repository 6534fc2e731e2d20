// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): the enumerations the game names.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
        Texture,
        BackToFront,
        FrontToBack
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 256
    }

    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4
    }

    public enum SurfaceFormat
    {
        Color = 1
    }

    public enum TextureUsage
    {
        None = 0
    }

    public enum MultiSampleType
    {
        None = 0
    }

    public enum RenderTargetUsage
    {
        DiscardContents,
        PreserveContents,
        PlatformContents
    }

    public enum TextureAddressMode
    {
        Wrap = 1,
        Mirror = 2,
        Clamp = 3
    }

    public enum Blend
    {
        Zero = 1,
        One = 2,
        SourceColor = 3,
        SourceAlpha = 5,
        InverseSourceAlpha = 6,
        DestinationAlpha = 7,
        DestinationColor = 9
    }

    public enum BlendFunction
    {
        Add = 1
    }

    [Flags]
    public enum ColorWriteChannels
    {
        None = 0,
        Red = 1,
        Green = 2,
        Blue = 4,
        Alpha = 8,
        All = 15
    }
}
