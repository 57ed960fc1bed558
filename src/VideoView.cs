using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.VideoResources;

/// <summary>
/// Plays the view's video resource full screen; when it ends or is skipped, fires the resource's
/// action. Video output is inert here: playing is waiting for the video's length.
/// </summary>
public class VideoView : View
{
    private StreamingAssetsVideoResource m_Resource;
    private bool m_IsSkipped;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        m_Resource = GetComponentInChildren<StreamingAssetsVideoResource>();
        StartCoroutine(PlayVideo());
    }

    public void Skip()
    {
        m_IsSkipped = true;
    }

    private IEnumerator PlayVideo()
    {
        float endTime = Time.time + m_Resource.Length;

        while (!m_IsSkipped && Time.time < endTime)
        {
            yield return null;
        }

        FlowManager.Instance.TriggerAction(m_Resource.OnSkipOrCompleteAction);
    }
}
