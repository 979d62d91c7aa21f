/*
 * Forwards notice strings to the serialized NoticeWidget for display.
 */
using UnityEngine;

public class PlayerHUDController : MonoBehaviour
{
    [SerializeField] private NoticeWidget _noticeWidget;

    public void SendNotice(string notice)
    {
        _noticeWidget.DisplayNotice(notice);
    }
}
