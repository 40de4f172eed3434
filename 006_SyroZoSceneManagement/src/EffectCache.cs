/*
 * Process-wide static registry of effects keyed by lower-cased name, plus shared white and black
 * textures that stay null until registered.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement
{
    public static class EffectCache
    {
        private static Dictionary<string, IEffect> effects = new Dictionary<string, IEffect>();
        private static Texture2D whiteTexture;
        private static Texture2D blackTexture;


        public static void RegisterEffect(IEffect effect)
        {
            // Lower-casing makes names case-insensitive; registering an existing name replaces the
            // earlier effect.
            string key = effect.Name.ToLower();
            effects[key] = effect;
        }

        public static IEffect GetEffect(string effectName)
        {
            if (effectName == null)
            {
                return null;
            }

            string key = effectName.ToLower();
            IEffect effect = null;
            // TryGetValue leaves effect null when the key is missing.
            effects.TryGetValue(key, out effect);

            // A null name returns null above, and an empty name returns the lookup result without
            // throwing; any other unknown name throws.
            if (effectName != null && effectName != string.Empty && effect == null)
            {
                throw new ApplicationException(@"An effect with the name '" + effectName + "' is not registered.");
            }

            return effect;
        }

        public static void RegisterWhiteTexture(Texture2D whiteTexture)
        {
            EffectCache.whiteTexture = whiteTexture;
        }

        public static void RegisterBlackTexture(Texture2D blackTexture)
        {
            EffectCache.blackTexture = blackTexture;
        }

        public static Texture2D WhiteTexture
        {
            get { return EffectCache.whiteTexture; }
        }

        public static Texture2D BlackTexture
        {
            get { return EffectCache.blackTexture; }
        }
    }
}
