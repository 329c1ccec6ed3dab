/*
 * A maze button set up by one of two Init overloads. The sub-maze form stores a map id and an open
 * or closed status; the own-maze form shows or hides a lock. OnClickMaze then either shows a
 * message box or opens the MazeShow layer with the layer read from the parent MysticMazeUI.
 */
using UnityEngine;
using LitJson;

public class mazeItem : MonoBehaviour 
{
	public StringIDLabel m_strlabelName;
	public UISprite m_bk;
	public UISprite m_usBox;
	public UITexture m_utLock;

	public BoxCollider m_box;

	private int m_n32ID;

	/// <summary>
	/// True means open, shown with the box_open sprite. It is true until an Init call changes it.
	/// </summary>
	private bool m_bSatus = true;

	private GameObject m_parent;
	private bool m_bMy;

	//--
	private void OnClickMaze()
	{
		// Own maze: a closed one only shows an alert, and an open one opens MazeShow with no
		// stage.
		if (m_bMy)
		{
			if (!m_bSatus)
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer) 
				{
					Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
					msgbox.Init("mystic_close", "dialog_sclose");
				});

				return;
			}

			UISystem.Instance.CreateLayer("Maze/MazeShow", delegate(GameObject layer) 
			{
				MazeShow show = layer.GetComponent<MazeShow>();
				show.Init(null, m_parent.GetComponent<MysticMazeUI>().GetLayer());
			});

			return;
		}

		// Sub-maze: an open one (flag 1) only shows a message. A closed one (flag 0) opens
		// MazeShow with the map's stage id.
		if (m_bSatus)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer) 
			{
				Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
				msgbox.Init("mystic_clear", "dialog_sclose");
			});

			return;
		}

		UISystem.Instance.CreateLayer("Maze/MazeShow", delegate(GameObject layer) 
		{
			MazeShow show = layer.GetComponent<MazeShow>();
			show.Init(Singleton<MapDataBase>.Instance.GetMapData(m_n32ID.ToString()).MazeStage.ID, m_parent.GetComponent<MysticMazeUI>().GetLayer());
		});
	}

	//--
	public void Init(int flag, int id, GameObject obj)
	{
		m_bMy = false;

		m_n32ID = id;
		m_parent = obj;

		// A flag other than 0 or 1 leaves the earlier status and sprite in place.
		if (flag == 1)
		{
			m_bSatus = true;
			if (m_usBox != null)
			{
				m_usBox.spriteName = "box_open";
			}
			m_box.enabled = true;
		}
		else if (flag == 0)
		{
			m_bSatus = false;
			if (m_usBox != null)
			{
				m_usBox.spriteName = "box";
			}
			m_box.enabled = true;
		}

		// The name comes from map data keyed by the id as a string, for example "2".
		m_strlabelName.text = Singleton<MapDataBase>.Instance.GetMapData(m_n32ID.ToString()).MazeStage.Name;

		if (GameClient.Instance.m_strLanguage == "en")
		{
			m_strlabelName.FontSize = new Vector2(32, 32);
		}
	}

	public void Init(bool open, GameObject obj)
	{
		m_bMy = true;
		m_parent = obj;
		if (open)
		{
			// The collider stays enabled in both branches, so a locked own maze still takes clicks
			// and shows its alert.
			m_utLock.gameObject.SetActive(false);
			m_bSatus = true;
			m_box.enabled = true;
			if (m_usBox != null)
			{
				m_usBox.spriteName = "box_open";
			}
		}
		else
		{
			m_utLock.gameObject.SetActive(true);
			m_bSatus = false;
			m_box.enabled = true;
			if (m_usBox != null)
			{
				m_usBox.spriteName = "box";
			}
		}

		if (GameClient.Instance.m_strLanguage == "en")
		{
			m_strlabelName.FontSize = new Vector2(32, 32);
		}
	}
}
