/*
 * Describes input bindings: each Keybind pairs a keyboard key with mouse-button and wheel flags,
 * and Keybinds holds one binding per player action. Both are serializable, and GameConfig embeds
 * Keybinds as its Keys field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;

namespace PeldaTix
{
    /// <summary>
    /// Several of these fields can be set at once; which one counts is left to the code that reads
    /// the binding.
    /// </summary>
    [Serializable]
    public struct Keybind
    {
        public Keys Key;
        public bool isRightMouse;
        public bool isLeftMouse;
        public bool isMiddleMouse;
        public bool isWheelup;
        public bool isWheeldown;
    }
    [Serializable]
    public struct Keybinds
    {
        public Keybind Fire1;
        public Keybind Fire2;
        public Keybind Up;
        public Keybind Down;
        public Keybind Right;
        public Keybind Left;
        public Keybind Jetpack;
        public Keybind Hook;
        public Keybind Ram;
        public Keybind Flashlight;

        public Keybind NextWeap;
        public Keybind PrevWeap;
    }
}
