// A plain stand-in for the one DOTween call this game makes, written from that call: the tween is
// driven by the stand-in engine's frame loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo }

    public class Tweener
    {
        internal int loops = 1;
        internal LoopType loopType;

        public Tweener SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Blendable: each step adds its share of the change to the colour, so tweens on one renderer
        /// add up, and a yoyo that ends where it began gives the colour back.
        /// </summary>
        public static Tweener DOBlendableColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var tween = new Tweener();
            var change = endValue - target.color;
            float elapsed = 0, done = 0;
            Engine.updaters.Add(() =>
            {
                elapsed += Time.deltaTime;
                var loop = Math.Min((int)(elapsed / duration), tween.loops - 1);
                var part = Math.Min(elapsed / duration - loop, 1);
                if (tween.loopType == LoopType.Yoyo && loop % 2 == 1) part = 1 - part;
                target.color += change * (part - done);
                done = part;
                return elapsed < duration * tween.loops;
            });
            return tween;
        }
    }
}
