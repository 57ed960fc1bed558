using System.Collections.Generic;
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;
using TelraTia.Voiceovers;

/// <summary>
/// Game event handler.
/// 
/// This group of classes allows you to play voiceovers based on event keys and event objects,
/// without having to specifically write the code for every event you want to trigger a voiceover.
/// </summary>
/// <details>
/// It's a subject observer, with the EVENT_KEY as its OnNotify string parameter.
/// You can pass an EVENT_OBJECT as an additional parameter, and you can define a method to 
/// handle on start and on end callbacks from the voiceover manager.
/// Action parameters and event parameters can be constructed using the BuildParameters method.
/// 
/// HandleEventKey must be implemented in inheriting VoiceoverEventHandlers, defining the matching 
/// voiceovers to be played for each handled key.
/// </details>
public abstract class VoiceoverEventHandler : SubjectObserver
{
    /// <summary>
    /// The four PARAMETER_ keys must match between BuildParameters and OnNotify.
    /// </summary>
    public const string PARAMETER_EVENT_KEY = "EVENT_KEY";                      /// Dictionary key for event key string.
    public const string PARAMETER_EVENT_OBJECT = "EVENT_OBJECT";                /// Dictionary key for event object.
    public const string PARAMETER_ON_START = "ON_START";                        /// Dictionary key for on voiceover start callback.
    public const string PARAMETER_ON_END = "ON_END";                            /// Dictionary key for on voiceover end callback.
    /// <summary>
    /// Load paths are relative to a Resources folder; the voiceover key is appended to them.
    /// </summary>
    public const string PATH_SINGLE_VOICEOVER = "Voiceovers/";                  /// Path to single voiceover in the resource folder.
    public const string PATH_VOICEOVER_COLLECTION = "VoiceoverCollections/";    /// Path to voiceover collection in the resource folder.

    /// <summary>
    /// Processes incoming event keys.
    /// </summary>
    /// <details>
    /// This method is where inheriting handlers define which voiceover gets played for each event sent.
    /// </details>
    protected abstract void HandleEventKey (string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null);

    protected virtual void Awake ()
    {
        RegisterSubjectsList ();
    }

    /// <summary>
    /// Parses incoming event dictionary to get event name and optional event object.
    /// </summary>
    /// <details>
    /// The dictionary format can be built using the BuildParameters static method.
    /// </details>
    public override void OnNotify (ISubject subject, object args)
    {
        base.OnNotify (subject, args);

        // Arguments that are not a string-to-object dictionary are ignored without notice.
        if (args is Dictionary<string, object>)
        {
            Dictionary<string, object> arguments = args as Dictionary<string, object>;

            string eventKey = null;
            if (arguments.ContainsKey (PARAMETER_EVENT_KEY))
            {
                // A missing key leaves eventKey null, and HandleEventKey is still called with it.
                eventKey = (string)arguments [PARAMETER_EVENT_KEY];
            }

            object eventObject = null;
            if (arguments.ContainsKey (PARAMETER_EVENT_OBJECT))
            {
                eventObject = arguments [PARAMETER_EVENT_OBJECT];
            }

            System.Action<VoiceoverResource> onStart = null;
            if (arguments.ContainsKey (PARAMETER_ON_START))
            {
                // A value of the wrong type under a callback key makes this cast throw
                // InvalidCastException.
                onStart = (System.Action<VoiceoverResource>)arguments [PARAMETER_ON_START];
            }

            System.Action<VoiceoverResource> onEnd = null;
            if (arguments.ContainsKey (PARAMETER_ON_END))
            {
                onEnd = (System.Action<VoiceoverResource>)arguments [PARAMETER_ON_END];
            }

            HandleEventKey (eventKey, eventObject, onStart, onEnd);
        }
    }

    /// <summary>
    /// Utility method to build a parameters dictionary in the expected format.
    /// </summary>
    public static Dictionary<string, object> BuildParameters (string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object> ();
        parameters.Add (PARAMETER_EVENT_KEY, eventKey);

        // Null values are left out, so OnNotify reads a missing entry as null.
        if (eventObject != null)
        {
            parameters.Add (PARAMETER_EVENT_OBJECT, eventObject);
        }

        if (onStart != null)
        {
            parameters.Add (PARAMETER_ON_START, onStart);
        }

        if (onEnd != null)
        {
            parameters.Add (PARAMETER_ON_END, onEnd);
        }

        return parameters;
    }

    /// <summary>
    /// Attempt to load the voiceover resource using multiple paths (single voiceovers and collections).
    /// </summary>
    protected VoiceoverResource GetVoiceoverResource (string voiceoverKey)
    {
        // Single voiceovers take precedence; for example "EVOLUTION_1" loads from
        // "Voiceovers/EVOLUTION_1" first, then from "VoiceoverCollections/EVOLUTION_1".
        VoiceoverResource voiceoverResource = Resources.Load<VoiceoverResource> (PATH_SINGLE_VOICEOVER + voiceoverKey);
        if (voiceoverResource == null)
        {
            voiceoverResource = GetVoiceoverResourceCollection (voiceoverKey);
        }

        return voiceoverResource;
    }

    /// <summary>
    /// Play the matching voiceover.
    /// </summary>
    protected void PlayVO (VoiceoverResource voiceoverResource, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        // With no resource, both callbacks still run with null so that anything waiting on them is
        // released.
        if (voiceoverResource == null)
        {
            if (onStart != null)
            {
                onStart.Invoke (null);
            }

            if (onEnd != null)
            {
                onEnd.Invoke (null);
            }
        }
        else
        {
            SingletonComponent<VoiceoverManager>.Instance.Play (voiceoverResource, onStart, onEnd);
        }
    }

    private VoiceoverResource GetVoiceoverResourceCollection (string voiceoverKey)
    {
        return Resources.Load<VoiceoverResource> (PATH_VOICEOVER_COLLECTION + voiceoverKey);
    }
}
