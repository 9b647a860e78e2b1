/*
 * Lists and deletes maps kept on a remote server. Start stretches the panel over its parent, then
 * requests the maps saved under the current board size. Each request sends a JSON object,
 * Base64-encoded, in the map_info form field, and shows the loading panel until the reply arrives.
 * A successful reply fills m_scrollContents with one LoadList row per map; each row's Load button
 * rebuilds the board from that map's data. Delete removes the checked rows locally and asks the
 * server to delete their ids.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLoad : MonoBehaviour {

	public Button m_btnDelete;
	public Button m_btnClose;

	public Transform m_scrollContents;
	
	void Start( )
	{
		//캔버스 사이즈만큼 키워줌.
		GetComponent<RectTransform>( ).anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>( ).sizeDelta 		  = new Vector2( 0f, 0f );
		// The search name is m_boardSize formatted as plain text.
		LoadingData( string.Format( "{0}", TileManager.Instance.m_boardSize ) );

		//버튼 이벤트------------------------------------------------------------------------
		m_btnDelete.onClick.AddListener( ( ) => {
			DeleteData( );
		} );
		
		m_btnClose.onClick.AddListener( ( ) => {
			transform.parent.gameObject.SetActive( false );
		} );
	}

	private void LoadingData( string searchName )
	{
		//기존 데이터 전부 삭제.
		for ( int i = m_scrollContents.childCount - 1; i >= 0; i-- ) {
			Destroy( m_scrollContents.GetChild( i ).gameObject );
		}

		WWWForm form = new WWWForm( );
		JSONObject jsonObject = new JSONObject( JSONObject.Type.OBJECT );
		jsonObject.AddField( "map_name", searchName );
		string encodedString = DGMisc.EncodeBase64( jsonObject.Print( false ) );
		form.AddField( "map_info", encodedString );

		CanvasMain.Instance.m_panelLoading.SetActive( true );
		DGSingleton<DGWWW>.Instance.POST( "http://mapserver.example/Maze/load_maze_map", form, ( response ) => {
			// Rows are built only for a reply without an error whose result_packet status is 0.
			// The loading panel is hidden in every case that reaches this callback.
			if ( response != null && response.error == null ) {
				JSONObject json = new JSONObject( response.text );
				if ( json["result_packet"] != null && json["result_packet"].IsNull == false ) {
					int resultCode = (int)json["result_packet"]["status"].n;
					if ( resultCode == 0 ) {
						LoadMapList( json );
					}
				}
			}
			CanvasMain.Instance.m_panelLoading.SetActive( false );
		} );
	}

	private void DeleteData( )
	{
		List<string> deleteIds = new List<string>();

		// The first pass gathers the ids of rows whose toggle is on, skipping children without
		// LoadList.
		for ( int i = 0; i < m_scrollContents.childCount; i++ ) {
			if ( m_scrollContents.GetChild( i ).GetComponent<LoadList>() != null && m_scrollContents.GetChild( i ).GetComponent<LoadList>().m_toggle.isOn == true ) {
				deleteIds.Add( m_scrollContents.GetChild( i ).GetComponent<LoadList>().m_id );
			}
		}

		List<GameObject> deleteObjects = new List<GameObject>();
		for ( int i = 0; i < m_scrollContents.childCount; i++ ) {
			// The second pass matches rows by id, so a row that shares an id with a checked row is
			// removed as well.
			int index = deleteIds.FindIndex( x => x.CompareTo( m_scrollContents.GetChild(i).GetComponent<LoadList>().m_id ) == 0 );
			if ( index >= 0 ) {
				deleteObjects.Add( m_scrollContents.GetChild( i ).gameObject );
			}
		}

		// Rows are destroyed at once. The server reply below only hides the loading panel and is
		// not examined.
		if ( deleteObjects.Count > 0 ) {
			for ( int i = deleteObjects.Count - 1; i >= 0; i-- ) {
				Destroy( deleteObjects[i] );
			}
		}

		// Ids are joined with commas; ids 12 and 15 give "12,15".
		string Ids = string.Join( ",", deleteIds.ToArray() );
		
		Debug.Log( Ids );

		WWWForm form = new WWWForm( );
		JSONObject jsonObject = new JSONObject( JSONObject.Type.OBJECT );
		jsonObject.AddField( "map_ids", Ids );
		string encodedString = DGMisc.EncodeBase64( jsonObject.Print( false ) );
		form.AddField( "map_info", encodedString );

		CanvasMain.Instance.m_panelLoading.SetActive( true );
		DGSingleton<DGWWW>.Instance.POST( "http://mapserver.example/Maze/delete_maze_map_by_ids", form, ( response ) => {
			CanvasMain.Instance.m_panelLoading.SetActive( false );
		} );
	}

	void LoadMapList( JSONObject json )
	{
        // Nothing is built unless map_list is a non-null array.
        if (json["map_list"] != null && json["map_list"].IsNull == false && json["map_list"].IsArray) {
            for ( int i = 0; i < json["map_list"].Count; i++ ) {
                GameObject obj 						      = Instantiate( Resources.Load<GameObject>( "Prefab/Editor/Image-List" ) );
                obj.transform.SetParent( m_scrollContents );
                obj.transform.localScale 				  = Vector3.one;
                obj.GetComponent<RectTransform>( ).anchoredPosition3D = Vector3.zero;
                // Height is fixed at 100; width 0 keeps the row as wide as its anchors.
                obj.GetComponent<RectTransform>( ).sizeDelta 		  = new Vector2( 0f, 100f );
                // The row label is the map name and the id joined by an underscore.
                obj.GetComponent<LoadList>( ).m_textMapName.text 	  = string.Format( "{0}_{1}", json["map_list"][i]["map_name"].str, json["map_list"][i]["id"].str );
                obj.GetComponent<LoadList>( ).m_id 			       	  = json["map_list"][i]["id"].str;
                obj.GetComponent<LoadList>( ).m_mapData 		      = json["map_list"][i]["map_data"].str;
                // The copy of i gives each listener its own index. Capturing i directly would
                // leave every button reading the value i holds after the loop ends.
                int index = i;
                obj.GetComponent<LoadList>( ).m_btnLoad.onClick.AddListener( ( ) => {
                    // Map data is Base64-decoded, unzipped, then parsed as JSON before
                    // TileManager.LoadMap builds the board from it.
                    string jsonString = json["map_list"][index]["map_data"].str;
                    string decodeString = DGMisc.DecodeBase64( jsonString );
                    string unZipString = Zipper.UnzipString( decodeString );
                    TileManager.Instance.LoadMap( new JSONObject( unZipString ) );
                } );
            }
        }
	}
}
