/*
 * Handles a chat panel. The button toggles the message board, and picking any of the three
 * messages toggles it again and shows the first player's message bubble; SetMessage shows the
 * second player's bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Extensions;
using ZalviDor.ElbeTo;

public class UI_Chat : MonoBehaviour 
{
	public GameObject Button;
	public GameObject Board;

	public GameObject Message_1p;
	public GameObject Message_2p;

	bool m_opened;

	public void OnButtonClick()
	{
		if (!m_opened)
		{
			if (Board != null)
			{
                Board.SetActive(true);
			}
			m_opened = true;
		}
		else
		{
			if (Board != null)
			{
                Board.SetActive(false);
			}
			m_opened = false;
		}
	}
	
	public void OnMessage1Click()
	{
		OnMessageClick(0);
	}
	public void OnMessage2Click()
	{
		OnMessageClick(1);
	}
	public void OnMessage3Click()
	{
		OnMessageClick(2);
	}

	/// <summary>
	/// OnButtonClick flips m_opened, so picking a message while the board is open closes it.
	/// </summary>
	private void OnMessageClick(int index)
	{
		// 各メッセージはコメント通りなので、インデックスを使う必要は無い
		OnButtonClick();

        if (Message_1p != null)
        {
            Message_1p.SetActive(true);
        }
	}
	
	public void SetMessage()
	{
        if (Message_2p != null)
        {
            Message_2p.SetActive(true);
        }
	}
}
