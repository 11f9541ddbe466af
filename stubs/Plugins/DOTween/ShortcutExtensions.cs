// Replacement for DOTween's shortcut extensions (DG.Tweening, with its Sprite and UI modules): the DO* methods the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Moves in a straight line to endValue while hopping numJumps times up to jumpPower.
        /// </summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = Vector3.zero;
            var jump = new Tweener(duration, () => start = target.position, e =>
            {
                Vector3 position = start + (endValue - start) * e;
                // numJumps is used as given. DOTween raises a value below 1 to 1, but here 0 makes
                // hop always 0, so the object slides without jumping.
                float hop = e * numJumps % 1f;
                position.y += jumpPower * 4f * hop * (1f - hop);
                target.position = position;
            });
            jump.EaseType = Ease.Linear;
            DOTween.Register(jump, target);

            // This Sequence keeps the stub's Linear ease, so the whole jump runs at an even pace.
            // DOTween sets its DOJump sequence to the default ease, OutQuad.
            Sequence sequence = DOTween.Sequence();
            sequence.Target = target;
            return sequence.Append(jump);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTween(() => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, duration, target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTween(() => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration, target);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTween(() => target.position.z, v => { Vector3 p = target.position; p.z = v; target.position = p; }, endValue, duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create(() => target.localPosition, v => target.localPosition = v, endValue, duration, (a, b, e) => a + (b - a) * e, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTween(() => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTween(() => target.localScale.y, v => { Vector3 s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration, target);
        }

        /// <summary>
        /// Moves at constant speed from the current position through the waypoints; the waypoint
        /// callback gets the index in waypoints of each point reached.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] waypoints, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            Vector3[] points = null;
            float[] lengths = null;
            int reached = -1;
            Tweener tweener = null;
            tweener = new Tweener(duration, () =>
            {
                points = new Vector3[waypoints.Length + 1];
                points[0] = target.position;
                Array.Copy(waypoints, 0, points, 1, waypoints.Length);
                lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++)
                {
                    lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                }
            }, e =>
            {
                float distance = lengths[lengths.Length - 1] * e;
                int segment = 1;
                while (segment < points.Length - 1 && lengths[segment] < distance)
                {
                    segment++;
                }
                float segmentLength = lengths[segment] - lengths[segment - 1];
                float f = segmentLength > 0f ? (distance - lengths[segment - 1]) / segmentLength : 1f;
                target.position = points[segment - 1] + (points[segment] - points[segment - 1]) * f;

                while (reached + 1 < waypoints.Length && distance >= lengths[reached + 2])
                {
                    reached++;
                    if (tweener.WaypointCallback != null)
                    {
                        tweener.WaypointCallback(reached);
                    }
                }
            });
            return DOTween.Register(tweener, target);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.FloatTween(() => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration, target);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.FloatTween(() => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration, target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.FloatTween(() => target.alpha, v => target.alpha = v, endValue, duration, target);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return DOTween.Create(() => target.color, v => target.color = v, endValue, duration, (a, b, e) => a + (b - a) * e, target);
        }
    }
}
