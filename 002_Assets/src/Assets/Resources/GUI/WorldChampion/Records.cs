/*
 * Lists the stored battle records for one layer. OnLoad leaves the screen loading, Init posts the
 * layer to the server, and OnGetRecord adds one RecordItem row per reply element once the prefab
 * has loaded. The loading state ends only in OnGetRecord, so Init has to be called after the
 * screen opens.
 */
using UnityEngine;
using LitJson;

public class Records : MonoBehaviour {

	public UIGrid m_pobjGrid;
	
	private GameObject m_pobjButtonPrefab;

	void OnLoad (UISystem.LoadOperation op)
	{
        op.bInLoading = true;
	}

	/// <summary>
	/// The layer arrives as a string and is sent as the form field "Layer".
	/// </summary>
	public void Init (string layer)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("Layer", layer);

		HttpClient.Instance.Request("dungeon.php?do=GetStrategy", form, OnGetRecord);
	}

	private void OnGetRecord (Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		// Only Success is checked here; a failed request closes the screen.
		if(false == ret.Success)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}

		ResourceSystem.Load( "GUI/Arena/Dungeon/RecordItem", delegate (Object prefab){
			// The reply data is read as an array, with one row per element.
			for( int i = 0; i < ret.Data.Count; i++ )
			{
				GameObject item = UnityEngine.Object.Instantiate(prefab) as GameObject;
				item.transform.parent = m_pobjGrid.transform;
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;

				RecordItem currScript= item.GetComponent<RecordItem>();
				currScript.Init(ret.Data[i]);

			}
			// Lays the grid out once, after every row has been added.
			m_pobjGrid.Reposition();
		});
	}

	private void OnReturn ()
	{
		UISystem.Instance.Backward(gameObject);
	}
}
