// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Input): Keyboard and KeyboardState. The state comes
// from the game window's key events; Keyboard.SetState is a test hook that sets it directly.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public struct KeyboardState
    {
        // One bit per key code (0-255).
        private ulong bits0, bits1, bits2, bits3;

        public KeyboardState(params Keys[] keys)
        {
            bits0 = bits1 = bits2 = bits3 = 0;
            foreach (Keys key in keys)
            {
                Set(key, true);
            }
        }

        public bool IsKeyDown(Keys key)
        {
            int code = (int)key & 255;
            ulong word = code < 64 ? bits0 : code < 128 ? bits1 : code < 192 ? bits2 : bits3;
            return (word & (1UL << (code & 63))) != 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }

        public Keys[] GetPressedKeys()
        {
            List<Keys> keys = new List<Keys>();
            for (int code = 1; code < 256; code++)
            {
                if (IsKeyDown((Keys)code))
                {
                    keys.Add((Keys)code);
                }
            }
            return keys.ToArray();
        }

        internal void Set(Keys key, bool down)
        {
            int code = (int)key & 255;
            ulong bit = 1UL << (code & 63);
            if (code < 64)
            {
                bits0 = down ? bits0 | bit : bits0 & ~bit;
            }
            else if (code < 128)
            {
                bits1 = down ? bits1 | bit : bits1 & ~bit;
            }
            else if (code < 192)
            {
                bits2 = down ? bits2 | bit : bits2 & ~bit;
            }
            else
            {
                bits3 = down ? bits3 | bit : bits3 & ~bit;
            }
        }
    }

    public static class Keyboard
    {
        private static KeyboardState current;

        /// <summary>
        /// XNA also has a GetState(PlayerIndex) overload for chatpad keys, which this stub does not
        /// have.
        /// </summary>
        public static KeyboardState GetState()
        {
            return current;
        }

        /// <summary>Test hook: the keys down from now on (until the window reports a key event).</summary>
        public static void SetState(KeyboardState state)
        {
            current = state;
        }

        internal static void SetKey(Keys key, bool down)
        {
            current.Set(key, down);
        }

        internal static void ReleaseAll()
        {
            current = new KeyboardState();
        }
    }
}
