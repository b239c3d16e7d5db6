/*
 * Shows one tutorial message, translating its header and bubble text from the message's IDs and
 * refreshing them whenever the language changes while enabled. SetTexts stores the first message
 * it receives and applies an optional custom image. For plain messages it turns the movable panel
 * into a click-to-dismiss button. The panel is nudged vertically by the message's offset and can
 * be hidden for a wait time, during which TutorialManager blocks other input. The remaining public
 * methods pass close, block and release requests on to TutorialManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class TutorialPanel : MonoBehaviour
{
    public Text HeaderText, BubbleText;
    public Image CustomImage;
    public RectTransform MovablePanel;

    private TutorialMessage myMessage;

    private void OnEnable()
    {
        Translation.LanguageWasChanged += setTexts;
    }

    private void OnDisable()
    {
        Translation.LanguageWasChanged -= setTexts;
    }

    private void SetTexts(TutorialMessage m)
    {
        // Only the first message is kept, so later calls still apply their image, button and
        // offset while the texts keep coming from the first message.
        if( myMessage == null ) { myMessage = m; }

        setTexts();

        if (m.CustomImage != null)
        {
            if (CustomImage != null)
                CustomImage.sprite = m.CustomImage;
            else
            {
                // Without an assigned image, this falls back to child Images with that exact
                // object name, and every match gets the sprite.
                Image[] a = GetComponentsInChildren<Image>();
                foreach (Image im in a)
                {
                    if (im.gameObject.name == "Popup_tutorial_heading_title_art")
                    {
                        im.sprite = m.CustomImage;
                    }
                }
            }
        }

        if (MovablePanel != null)
        {
            MovablePanel.gameObject.SetActive(true);
            if (m.TutorialMessageType == TutorialMessageTypes.Message)
            {
                Button b = MovablePanel.gameObject.GetComponent<Button>();
                if (b == null)
                {
                    b = MovablePanel.gameObject.AddComponent<Button>();
                }

                MovablePanel.gameObject.GetComponent<Image>().raycastTarget = true;

                b.transition = Selectable.Transition.None;
                b.onClick.AddListener(OnClick);
            }

            // The offset adds to the current position, so each call moves the panel further.
            MovablePanel.anchoredPosition += new Vector2(0f, (float)m.YModifier);

            if (m.MessageWaitTime > 0)
            {
                StartCoroutine(waitForBit(m.MessageWaitTime));
            }
        }
    }

    public void OnClick()
    {
        Animator an = MovablePanel.transform.parent.gameObject.GetComponent<Animator>();
        if (an != null)
        {
            Destroy(an);
        }
        MovablePanel.gameObject.SetActive(false);
        MasterAudio.PlaySound("select_01");
    }

    public void CloseTutorialPanel()
    {
        TutorialManager.I.CloseTutorialBubble(true);
    }

    public void BlockOtherItems()
    {
        TutorialManager.I.BlockEverything();
    }

    public void ReleaseOtherItems()
    {
        TutorialManager.I.ReleaseEverything();
    }

    IEnumerator waitForBit(float t)
    {
        BlockOtherItems();
        MovablePanel.gameObject.SetActive(false);
        yield return new WaitForSeconds(t);
        MovablePanel.gameObject.SetActive(true);
        ReleaseOtherItems();
    }

    void setTexts()
    {
        // An empty ID leaves the existing label text as it is.
        if (HeaderText != null && myMessage.CustomHeader_ID != string.Empty)
        {
            HeaderText.text = Translation.Translate(myMessage.CustomHeader_ID);
        }
        if (BubbleText != null && myMessage.CustomText_ID != string.Empty)
        {
            BubbleText.text = Translation.Translate(myMessage.CustomText_ID);
        }
    }
}
