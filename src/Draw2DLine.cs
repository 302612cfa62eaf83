using UnityEngine;

public class Draw2DLine : MonoBehaviour
{
	public Material mat;
	public Vector3 startVertex = new Vector3(0,0,0);
	public Vector3 mousePos;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		//マウスの位置を調べる
		mousePos = Input.mousePosition;
		if(Input.GetKeyDown(KeyCode.Space)){ //スペースキーを押した時
			// 起点を確定
			startVertex = new Vector3(mousePos.x / Screen.width, mousePos.y / Screen.height,0);
		}
	}

	void OnRenderObject() 
	{
		// Debug here is the project's no-op class, so a missing material only skips drawing.
		if(!mat){ //もしmaterialが無ければエラーログを表示する
			Debug.LogError("Please Assign a material on the inspector");
			return;
		}
		GL.PushMatrix(); //マトリックス退避
		mat.SetPass(0); // マテリアルのシェーダーパスの設定
		GL.LoadOrtho(); // Draw2Dで呼ぶべき射影行列の設定
		GL.Begin(GL.LINES); //ラインの開始 //ここからの描画はすべてGLで行われる
		GL.Color(Color.red);
		GL.Vertex(startVertex);
		GL.Vertex(new Vector3(mousePos.x/Screen.width,mousePos.y/Screen.height,0));
		GL.End(); //ラインの終了
		GL.PopMatrix(); //マトリックス復元
	}
}
