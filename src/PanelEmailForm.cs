/*
 * Checks that the subject and every listed input field are filled, then posts them to
 * send_email.php under AppConfig.url_php and shows a success or error result panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PanelEmailForm : MonoBehaviour {

	public GameObject panel_SendFormFeedback;
	public GameObject[] panel_SendFormFeedbackResults;

	public string email;
	public InputField mail_subject;
	public InputField[] inputFields;

	private string urlLink = AppConfig.url_php + "send_email.php";

    public void TrySendForm() {

		bool hasEmptyField = false;

		if (string.IsNullOrEmpty (mail_subject.text))
			hasEmptyField = true;
		
		foreach (InputField inputF in inputFields) {
			if (string.IsNullOrEmpty (inputF.text))
				hasEmptyField = true;
		}
		
		if (hasEmptyField) { // if it's NOT done.

			AudioManager.PlaySound ("Effects/Locked_button_(failure)");

		} else { // if it's done.

			// Any running send is stopped first, so only one request is in flight when the button
			// is pressed again.
			StopAllCoroutines ();
			StartCoroutine ("SendForm");

		}

	}

    IEnumerator SendForm() {

		// Connectivity is checked before the form is built. When offline, the no-internet panel
		// opens and nothing is sent.
		yield return Utils.CheckInternetConnection ();

		if (!AppConfig.isOnline) {
			MenuUIController._main.OpenOrClose_NoInternet (true);
			yield break;
		}
        WWWForm form = new WWWForm();

        form.AddField("mail", email);
		form.AddField("subject", WWW.EscapeURL(mail_subject.text));

        foreach (InputField inpField in inputFields)
        {
            // Each value is URL-escaped and posted under its InputField's GameObject name, while
            // the email field goes unescaped.
            form.AddField(inpField.name, WWW.EscapeURL(inpField.text));
        }

        WWW www = new WWW(urlLink, form);

        yield return www;

        if (www.error != null) {

            Debug.LogError("Error sending form: " + www.error);
            
            panel_SendFormFeedback.SetActive(true);
            // The result panels are indexed with 0 for success and 1 for error.
            panel_SendFormFeedbackResults[0].SetActive(false);
            panel_SendFormFeedbackResults[1].SetActive(true);

        } else {

            Debug.Log ("Form send ok");

            panel_SendFormFeedback.SetActive(true);
            panel_SendFormFeedbackResults[1].SetActive(false);
            panel_SendFormFeedbackResults[0].SetActive(true);

            // On success, the flow returns to the settings panel after the result panel is shown.
            MenuUIController._main.OpenSettings();

        }

    }

}
