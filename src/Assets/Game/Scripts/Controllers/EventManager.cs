/*
 * Keeps one scene-wide EventManager that maps event names to UnityEvents, so components can
 * subscribe to, unsubscribe from and fire parameterless events by string. It also owns one
 * CHTileEvent, reached through TileEvents. The instance is found in the scene and initialised the
 * first time it is read, so StartListening, TriggerEvent and TileEvents all need an active
 * EventManager component. The same file defines a serializable two-value Tuple with value
 * equality, which GetPlayerProperties uses for its nickname and properties pair.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using CHModel;

public class EventManager : MonoBehaviour 
{
    /// <summary>
    /// Cached scene instance. It stays null until instance is first read, which is why IsAvailable
    /// can report false even when a component exists in the scene.
    /// </summary>
    private static EventManager eventManager = null;
    private Dictionary<string, UnityEvent> eventDictionary;
    private CHTileEvent tileEvent;

    public static EventManager instance
    {
        get
        {
            // Unity's overloaded bool test also treats a destroyed component as missing, so a new
            // lookup runs after the old object is destroyed.
            if (!eventManager)
            {
                eventManager = FindObjectOfType (typeof (EventManager)) as EventManager;
 
                if (!eventManager)
                {
                    Debug.LogError ("There needs to be one active EventManger script on a GameObject in your scene.");
                }
                else
                {
                    // Init builds the dictionary and tile events only once, so a repeated lookup
                    // of the same object keeps its existing listeners.
                    eventManager.Init ();
                }
            }

            return eventManager;
        }
    }

    public static bool IsAvailable 
    {
        get
        {
            return eventManager != null;
        }
    }

    public static CHTileEvent TileEvents
    {
        get
        {
            return instance.tileEvent;
        }
    }

    void Init() 
    {
        if(eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
            tileEvent = new CHTileEvent();
        }
    }

    public static void StartListening (string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;

        // The first listener for a name creates that name's UnityEvent; later listeners are
        // appended to it.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener (listener);
        } 
        else
        {
            thisEvent = new UnityEvent ();
            thisEvent.AddListener (listener);
            instance.eventDictionary.Add (eventName, thisEvent);
        }
    }

    public static void StopListening (string eventName, UnityAction listener)
    {
        // Checks the cached field rather than instance, so removing listeners during teardown
        // never starts a scene search or logs an error.
        if (eventManager == null)
        {
            return;
        }

        UnityEvent thisEvent = null;

        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.RemoveListener (listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;

        // Names that have no listeners are ignored silently.
        if(instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}

[System.Serializable]
public class Tuple<T1, T2>
{
    public T1 first;
    public T2 second;

    /// <summary>
    /// The default comparers accept null fields and give value equality to both operator == and
    /// Equals.
    /// </summary>
    private static readonly System.Collections.IEqualityComparer Item1Comparer = System.Collections.Generic.EqualityComparer<T1>.Default;
    private static readonly System.Collections.IEqualityComparer Item2Comparer = System.Collections.Generic.EqualityComparer<T2>.Default;

    public Tuple()
    {
    }

    public Tuple(T1 first, T2 second)
    {
        this.first = first;
        this.second = second;
    }

    public override string ToString()
    {
        return string.Format("<{0}, {1}>", first, second);
    }

    /// <summary>
    /// Two null references are equal, and one null with one non-null are unequal; otherwise both
    /// fields are compared.
    /// </summary>
    public static bool operator == (Tuple<T1, T2> a, Tuple<T1, T2> b)
    {
        if(IsNull(a) && !IsNull(b))
        {
            return false;
        }
        else if(!IsNull(a) && IsNull(b))
        {
            return false;
        }
        else if(IsNull(a) && IsNull(b))
        {
            return true;
        }

        return Item1Comparer.Equals(a.first, b.first) && Item2Comparer.Equals(a.second, b.second);
    }

    public static bool operator != (Tuple<T1, T2> a, Tuple<T1, T2> b)
    {
        return !(a == b);
    }

    public override int GetHashCode()
    {
        // Example: field hashes 1 and 2 give 17*23+1 = 392, then 392*23+2 = 9018.
        int hash = 17;

        hash = hash * 23 + Item1Comparer.GetHashCode(first);
        hash = hash * 23 + Item2Comparer.GetHashCode(second);

        return hash;
    }

    public override bool Equals (object obj)
    {
        var other = obj as Tuple<T1, T2>;

        if(System.Object.ReferenceEquals(other, null))
        {
            return false;
        }

        return Item1Comparer.Equals(first, other.first) && Item2Comparer.Equals(second, other.second);
    }

    private static bool IsNull(object obj)
    {
        return object.ReferenceEquals(obj, null);
    }
}
