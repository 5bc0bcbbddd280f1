/*
 * Rebuilds the mail list on each enable, with one `MailButton` per entry in `GameServer.Mail`. It
 * reuses buttons it already has, clones the template when it has too few, and destroys any
 * surplus. It stacks the rows 70 units apart below the template inside the scroll panel.
 */
using UnityEngine;

public class MailController : MonoBehaviour {
    public GameObject buttonTemplate;
    public MailButton[] buttons;
    public UIPanel scrollView;

    private float buttonHeight = 70f;

    public void OnEnable()
    {
        // With no mail, the template and the buttons from index 1 onward are hidden and the method
        // ends.
        if (ZallaDexLogin.GameServer.Mail.Length == 0)
        {
            buttonTemplate.SetActive(false);
            for (int i = 1; i < buttons.Length; i++)
                buttons[i].gameObject.SetActive(false);
            return;
        }
        MailButton[] real = new MailButton[ZallaDexLogin.GameServer.Mail.Length];

        // The template itself always serves as row 0.
        real[0] = buttonTemplate.GetComponent<MailButton>();
        Vector3 root = buttonTemplate.transform.localPosition;
        Transform parent = scrollView.cachedTransform;

        for (int i = 1; i < real.Length; i++)
        {            
            if (buttons.Length <= i)
            {
                real[i] = (Instantiate(buttonTemplate) as GameObject).GetComponent<MailButton>();                
            }
            else
            {
                real[i] = buttons[i];
            }
            Transform t = real[i].transform;
            t.parent = parent;
            t.localPosition = root;
            t.localScale = Vector3.one;
            // Each row starts at the template's position and moves down by `buttonHeight` times
            // its index, so row 3 sits 210 units below row 0.
            t.localPosition += new Vector3(0f, -buttonHeight * i, 0f);            
        }

        // Buttons beyond the mail count are destroyed before the array is replaced, so no stale
        // rows remain.
        for (int i = real.Length; i < buttons.Length; i++)
        {
            Destroy(buttons[i].gameObject);
        }
        buttons = real;
        for (int i = 0; i < buttons.Length; i++)
        {
            // The loop index doubles as the mail id that each button passes back to the panel.
            buttons[i].setup(ZallaDexLogin.GameServer.Mail[i].subject, ZallaDexLogin.GameServer.Mail[i].isRead, i);
        }
    }
}
