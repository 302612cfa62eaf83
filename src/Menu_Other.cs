/*
 * Runs the "Other" menu: the footer is set up on load and removed on close, and back returns home
 * and reopens the model panel. Buttons open the news or help web views, the config or advanced
 * menus, or start the serial code flow. That flow fetches the serial list, lets the player pick
 * one in a selection dialog, takes a code in an input dialog, then posts the id and code. Both
 * serial requests go through OperateSerialResponse, which on error shows the server error and
 * returns to the title for ERR_UNKNOWN.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Menu_Other : EX2D_GUIController
{
	#region fields & properties
	public UnityEngine.GameObject ButtonSerial;

	/// <summary>
	/// Input dialog opened by ShowSerialIDList; OnSerialCodeInput reads its InputText.
	/// </summary>
	private Dialog m_CurrentDialog;
    /// <summary>
    /// The value chosen in the selection dialog, sent as the "id" post parameter.
    /// </summary>
    private int m_SelectedSerialCodeIndex;
	#endregion fields & properties

	#region publicmethod
	protected override void OnLoadedData()
	{
		GUIManager.SetFooterKey("Other");
		GUIManager.OpenFooter(this, OnEscape);
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(this.gameObject, animationName);
	}

	public override void Close(string animationName)
	{
		GUIManager.CloseFooter();
		base.Close(animationName);
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(this.gameObject, animationName);
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	protected override void OnUpdateSub()
	{
		base.OnUpdateSub();
	}

	public void UpdateLeftTime()
	{
	}

	public override void OnEscape()
	{
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Home>(), () => {
			GUIManager.GetMenu<Menu_Model>().OpenPanel();
		});
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
			case "ButtonNews":
				GUIManager.GetMenu<Menu_WebView>().OpenAsNews();
				break;
			case "ButtonHelp":
				GUIManager.GetMenu<Menu_WebView>().OpenAsHelp();
				break;
            case "ButtonSerial":
                GetSerialList();
                break;
			case "ButtonSetting":
				ClosePanel();
				GUIManager.GetMenu<Menu_Config>().OpenPanel();
				break;
			case "ButtonAdvance":
				ClosePanel();
				GUIManager.GetMenu<Menu_Advanced>().OpenPanel();
				break;
			default:
				break;
		}
	}
	#endregion publicmethod

	#region privatemethod
	public void GetSetting()
	{
		GUIManager.GetMenu<Menu_Other>().ClosePanel();
		GUIManager.GetMenu<Menu_Config>().OpenPanel();
	}

	public void GetSerialList()
	{
		Singleton<HTTPRequest2>.I.RequestAPI<SerialsModel>(
			"/serial/list",
			(SerialsModel response) => {
                OperateSerialResponse(response,
                    () => {
                        ShowSerialIDList(response.serials);
                });
			}
		);
    }

    private void ShowSerialIDList(List<SerialModel> serials)
    {
        Dictionary<int, string> dic = new Dictionary<int, string>();
        foreach (SerialModel serial in serials)
        {
            // Keyed by serial id; Dictionary.Add throws if two serials share an id.
            dic.Add(serial.id,serial.name);
        }

        Dialog.SelectionDialog(GameString.GetString(Message.Common_msg.SERIAL),
        GameString.GetString(Message.Common_msg.SERIAL),
        String.Empty,
        dic,
        (EX2D_DialogButtonType buttonType, string message, int selectedIndex) => {
            // A negative index means nothing was chosen, and the flow ends.
            if(selectedIndex > -1)
            {
                m_SelectedSerialCodeIndex = selectedIndex;
                m_CurrentDialog = Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.SERIAL) + "\n" + message,
                EX2D_DialogType.INPUT, OnSerialCodeInput);
            }
		}
		);
    }

    private void OnSerialCodeInput(EX2D_DialogButtonType buttonType)
    {
        // Only OK or YES submit the code; any other button drops the input.
        if (buttonType == EX2D_DialogButtonType.OK ||
            buttonType == EX2D_DialogButtonType.YES)
        {
            string inputStr = m_CurrentDialog.InputText;

            // An empty code shows an error and sends no request.
            if (String.IsNullOrEmpty(inputStr))
            {
                Dialog.ErrorDialog(Message.error_msg.ERR_SERIAL_EMPTY_CODE);
                return;
            }

            Singleton<HTTPRequest2>.I.RequestAPI<SerialsModel>(
                "/serial/input",
                HTTP.MakePostParams2(
                    "id",				        m_SelectedSerialCodeIndex.ToString(),
                    "code",			            inputStr),
                (SerialsModel response) => {
                    OperateSerialResponse(response,
                        ShowSuccessInputSerialDialog);
                }
            );
		}
    }

    private void ShowSuccessInputSerialDialog()
    {
        Dialog.Open("ScaleIn", 
                    GameString.GetString(Message.Common_msg.SERIAL_CODE_SUCCESS), 
                    EX2D_DialogType.OK);
    }

    /// <summary>
    /// On error, onFail runs after the error dialog is dismissed and before the ERR_UNKNOWN check
    /// that returns to the title.
    /// </summary>
    private void OperateSerialResponse(SerialsModel response, Action onSuccess, Action onFail = null)
	{
		switch (response.GetErrorCode())
		{
			case ErrorCode.NON_ERROR:
                if (onSuccess != null)
                {
				    onSuccess();
                }
				break;
			default:
				Dialog.ErrorDialog(response, (ErrorCode errorCode) => {
                    if (onFail != null)
                    {
                        onFail();
                    }

					if (errorCode == ErrorCode.ERR_UNKNOWN)
					{			
						ReturnTitle();
					}
				});

				break;
		}
	}
	#endregion privatemethod
}
