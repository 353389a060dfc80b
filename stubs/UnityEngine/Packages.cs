// Stand-in for the Unity packages and plug-ins the scripts use: UnityEngine.Purchasing's failure
// reasons, the UnityEngine.Analytics namespace, MoreMountains.NiceVibrations (haptics are logged),
// Malee's ReorderableArray and [Reorderable], and PaperPlaneTools' RateBox (its prompt is logged).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }
}

namespace UnityEngine.Analytics
{
    // Only makes the namespace exist: the scripts import it without using any of its types.
    internal static class AnalyticsNamespace
    {
    }
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }

    public static class MMVibrationManager
    {
        // Logs the haptic a device would play.
        public static void Haptic(HapticTypes type)
        {
            Debug.Log("Haptic: " + type);
        }

        public static void iOSInitializeHaptics()
        {
        }

        public static void iOSReleaseHaptics()
        {
        }
    }
}

namespace Malee
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : Attribute
    {
    }

    // A list shown reorderable in the inspector; Resources reads it from a JSON array.
    [Serializable]
    public class ReorderableArray<T> : IEnumerable<T>
    {
        [SerializeField] protected List<T> array = new List<T>();

        public T this[int index]
        {
            get { return array[index]; }
            set { array[index] = value; }
        }

        public int Count
        {
            get { return array.Count; }
        }

        public void Add(T item)
        {
            array.Add(item);
        }

        public void Clear()
        {
            array.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return array.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace PaperPlaneTools
{
    public class RateBox
    {
        private static RateBox _instance;

        public static RateBox Instance
        {
            get { return _instance ??= new RateBox(); }
        }

        // Shows the rating prompt at once, whatever the display conditions: here it is logged.
        public void ForceShow()
        {
            Debug.Log("RateBox: \"Enjoying the game? Please rate it.\" [Rate] [Later] [Never]");
        }
    }
}
