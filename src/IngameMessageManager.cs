using System.Collections;
using UnityEngine;

/// <summary>
/// Shows one message at a time on the in-game message label.
/// </summary>
public class IngameMessageManager : MonoBehaviour
{
    public static IngameMessageManager Instance;

    public GameObject MessageContainer;
    public UILabel MessageLabel;

    private int NextMessageId;
    private float HeldUntil;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    /// <summary>
    /// An interruptible message (a camera name, a trailer or unlock notice) gives way to the next
    /// one at once; any other (a job result) holds the label for its whole duration, and messages
    /// that come meanwhile wait for it.
    /// </summary>
    public void ShowMessage(string Message, float Duration, float Delay = 0f, bool IsInterruptible = false)
    {
        StartCoroutine(ShowMessageRoutine(Message, Duration, Delay, IsInterruptible));
    }

    private IEnumerator ShowMessageRoutine(string Message, float Duration, float Delay, bool IsInterruptible)
    {
        if (Delay > 0f)
        {
            yield return new WaitForSeconds(Delay);
        }

        while (Time.time < HeldUntil)
        {
            yield return null;
        }

        int MessageId = ++NextMessageId;
        MessageLabel.text = Message;
        MessageContainer.SetActive(true);

        if (!IsInterruptible)
        {
            HeldUntil = Time.time + Duration;
        }

        yield return new WaitForSeconds(Duration);

        // Hidden only if no later message has taken the label meanwhile.
        if (NextMessageId == MessageId)
        {
            MessageContainer.SetActive(false);
        }
    }
}
