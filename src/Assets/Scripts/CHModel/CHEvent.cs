/*
 * Maps string event names to UnityEvent instances so listeners can subscribe by name. CHTileEvent
 * is the version for CHTile payloads.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace CHModel
{
  public class CHTileUnityEvent : UnityEvent<CHTile>
  {
  }

  public class CHTileEvent : CHEvent<CHTileUnityEvent, CHTile>
  {
  }

  /// <summary>
  /// T1 needs a parameterless constructor so that a name's event can be created on its first
  /// subscription.
  /// </summary>
  public class CHEvent<T1, T2> where T1 : UnityEvent<T2>, new()
  {
    private Dictionary<string, T1> eventDictionary;

    public CHEvent()
    {
      eventDictionary = new Dictionary<string, T1>();
    }

    /// <summary>
    /// The first listener for a name creates and stores its event. Later listeners are added to
    /// that same event.
    /// </summary>
    public void StartListening(string eventName, UnityAction<T2> listener)
    {
      T1 thisEvent = default(T1);
      if (eventDictionary.TryGetValue(eventName, out thisEvent))
      {
        thisEvent.AddListener(listener);
      }
      else
      {
        thisEvent = new T1();
        thisEvent.AddListener(listener);
        eventDictionary.Add(eventName, thisEvent);
      }
    }

    /// <summary>
    /// Unknown names are ignored. The dictionary entry stays even after its last listener is
    /// removed.
    /// </summary>
    public void StopListening(string eventName, UnityAction<T2> listener)
    {
      T1 thisEvent = default(T1);
      if (eventDictionary.TryGetValue(eventName, out thisEvent))
      {
        thisEvent.RemoveListener(listener);
      }
    }

    /// <summary>
    /// If nothing was ever registered under the name, triggering it does nothing.
    /// </summary>
    public void TriggerEvent(string eventName, T2 sender)
    {
      T1 thisEvent = default(T1);
      if (eventDictionary.TryGetValue(eventName, out thisEvent))
      {
        thisEvent.Invoke(sender);
      }
    }
  }
}
