/*
 * Extension methods that move a Transform or RectTransform one step toward a target scale,
 * rotation or position by interpolating with factor t, 0.3 by default. Lerp clamps t to 0..1, and
 * each call closes that fraction of the remaining gap, so calling once per frame gives an eased
 * approach: from 0 toward 10 with t 0.3 the value goes 3, 5.1, 6.57.
 */
using UnityEngine;


namespace Revolve.Utility.Transform
{
    /// <summary>
    /// ヘルパークラスはUnityEngineを拡張する
    /// </summary>
    public static class ExtensionTransform
    {
        public static void LeapLocalScale(this UnityEngine.Transform self, Vector3 scale, float t = 0.3f)
        {
            self.localScale = Vector3.Lerp(self.localScale, scale, t);
        }

        public static void LeapLocalRotate(this UnityEngine.Transform self, Vector3 axis, float t = 0.3f)
        {

            // Angles are in degrees; the product applies the Z, then Y, then X rotation to a
            // vector, which can differ from Quaternion.Euler for the same angles when more than
            // one is non-zero.
            var rotationQuaternion = Quaternion.AngleAxis(axis.x, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(axis.y, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(axis.z, new Vector3(0, 0, 1));

            self.localRotation = Quaternion.Lerp(self.localRotation, rotationQuaternion, t);
        }

        public static void LeapRotate(this UnityEngine.Transform self, Vector3 axis, float t = 0.3f)
        {

            // Same composition as LeapLocalRotate, but the target is in world space.
            var rotationQuaternion = Quaternion.AngleAxis(axis.x, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(axis.y, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(axis.z, new Vector3(0, 0, 1));

            self.rotation = Quaternion.Lerp(self.rotation, rotationQuaternion, t);
        }

        public static void LeapLocalPosition(this UnityEngine.Transform self, Vector3 position, float t = 0.3f)
        {
            self.localPosition = Vector3.Lerp(self.localPosition, position, t);
        }

        public static void LeapPosition(this UnityEngine.Transform self, Vector3 position, float t = 0.3f)
        {
            self.position = Vector3.Lerp(self.position, position, t);
        }
        
        /// <summary>
        /// The target is divided by the parent's lossyScale, which is zero on any zero
        /// axis. It always uses the default t of 0.3.
        /// </summary>
        public static void LeapWorldScale(this UnityEngine.Transform self, Vector3 scale)
        {
            // Example: a target world scale of 2 under a parent with lossyScale 4 gives a local
            // target of 0.5; without a parent the target is used as is.
            var realScale = self.parent != null ? self.parent.lossyScale : Vector3.one;

            self.LeapLocalScale(new Vector3(scale.x / realScale.x, scale.y / realScale.y, scale.z / realScale.z));
        }

        public static void LeapAnchoredPosition(this RectTransform self, Vector2 position, float t = 0.3f)
        {
            // Works on the UI anchored position rather than the transform position.
            self.anchoredPosition = Vector2.Lerp(self.anchoredPosition, position, t);
        }

        public static void LeapAnchoredPosition3D(this RectTransform self, Vector3 position, float t = 0.3f)
        {
            self.anchoredPosition3D = Vector3.Lerp(self.anchoredPosition3D, position, t);
        }
    }
}
