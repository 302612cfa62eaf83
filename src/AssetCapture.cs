/*
 * Renders every prefab in one of five asset folders to a square PNG. Each OnGUI button pairs a
 * fixed import and export folder with one entry of Settings and starts the IEExportResource
 * coroutine through ExportResource. The coroutine first poses the main camera from the setting.
 * Then, for each prefab, it spawns a UI player and places the prefab either as a plain instance or
 * as the body or head of that player. It waits briefly, renders this object's camera into a
 * RenderTexture and saves the pixels, then destroys what it spawned before moving to the next
 * prefab.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class CaptureCameraSetting
{
    public string Key;
    public Vector3 cameraPosition;
    public Vector3 cameraRotation;
    /// <summary>
    /// Written straight to the main camera's fieldOfView, so it is an angle in degrees, not a
    /// viewport rectangle.
    /// </summary>
    public float viewport;
    public GameObject skelton;
    public RuntimeAnimatorController animationController;
    public string motionHashName;
}

public class AssetCapture : MonoBehaviour
{
    static public readonly string IMPORT_WEAPONS_PATH = "Assets/Brarovik/CharacterModel/Weapon/";
    /// <summary>
    /// Export folders are resolved against the process working directory and must already exist.
    /// They keep their trailing slash because the file name is appended by plain concatenation.
    /// </summary>
    static public readonly string EXPORT_WEAPONS = "./../Other/captured/weapon/";
    static public readonly string IMPORT_HEADS_PATH = "Assets/Brarovik/CharacterModel/Character/Head/";
    static public readonly string EXPORT_HEADS = "./../Other/captured/head/";
    static public readonly string IMPORT_BODYS_PATH = "Assets/Brarovik/CharacterModel/Character/Body/";
    static public readonly string EXPORT_BODYS = "./../Other/captured/body/";
    static public readonly string IMPORT_ACCESSORY_PATH = "Assets/Brarovik/CharacterModel/Accessory/";
    static public readonly string EXPORT_ACCESSORY = "./../Other/captured/accessory/";
    static public readonly string IMPORT_ITEM_PATH = "Assets/Brarovik/CharacterModel/Item/";
    static public readonly string EXPORT_ITEM = "./../Other/captured/item/";

    /// <summary>
    /// OnGUI reads entries 0 to 4 by index, in the order weapon, body, head, accessory, item; a
    /// shorter list throws when the matching button is pressed.
    /// </summary>
    [SerializeField]
    public List<CaptureCameraSetting> Settings;

    /// <summary>
    /// Edge length in pixels of both the RenderTexture and the saved PNG; 512 gives 512 by 512
    /// images.
    /// </summary>
    public int TEXTURE_RESOLUTION = 512;

    public void OnGUI()
    {
        if (GUI.Button(new Rect(40f, 40f, 100f, 40f), "WEAPON"))
        {
            ExportWeapons(this.Settings[0]);
        }

        if (GUI.Button(new Rect(140f, 40f, 100f, 40f), "BODYS"))
        {
            ExportBodys(this.Settings[1]);
        }

        if (GUI.Button(new Rect(240f, 40f, 100f, 40f), "HEADS"))
        {
            ExportHeads(this.Settings[2]);
        }

        if (GUI.Button(new Rect(340f, 40f, 100f, 40f), "ACCESSORY"))
        {
            ExportAccessory(this.Settings[3]);
        }

        if (GUI.Button(new Rect(440f, 40f, 100f, 40f), "ITEM"))
        {
            ExportItem(this.Settings[4]);
        }
    }

    public void ExportWeapons(CaptureCameraSetting setting)
    {
        this.ExportResource(IMPORT_WEAPONS_PATH, EXPORT_WEAPONS, setting);
    }

    public void ExportHeads(CaptureCameraSetting setting)
    {
        this.ExportResource(IMPORT_HEADS_PATH, EXPORT_HEADS, setting, POSITION.HEAD);
    }

    public void ExportBodys(CaptureCameraSetting setting)
    {
        this.ExportResource(IMPORT_BODYS_PATH, EXPORT_BODYS, setting, POSITION.BODY);
    }

    public void ExportAccessory(CaptureCameraSetting setting)
    {
        this.ExportResource(IMPORT_ACCESSORY_PATH, EXPORT_ACCESSORY, setting);
    }

    public void ExportItem(CaptureCameraSetting setting)
    {
        this.ExportResource(IMPORT_ITEM_PATH, EXPORT_ITEM, setting);
    }

    /// <summary>
    /// Returns at once, while the capture runs as a coroutine across frames. Callers that omit pos
    /// get the WEAPON branch, which is how accessory and item prefabs are captured as plain
    /// instances.
    /// </summary>
    public void ExportResource(string dir, string export, CaptureCameraSetting setting, POSITION pos = POSITION.WEAPON)
    {
        this.StartCoroutine(IEExportResource(dir, export, setting, pos));
    }

    public void ExportMaResource(string dir, string export, CaptureCameraSetting setting)
    {
        this.StartCoroutine(IEExportResource(dir, export, setting));
    }

    public void SetCameraSetting(CaptureCameraSetting setting)
    {
        // カメラの情報を設定
        Camera.mainCamera.fieldOfView = setting.viewport;
        Camera.mainCamera.transform.position = setting.cameraPosition;
        Camera.mainCamera.transform.rotation = Quaternion.Euler(setting.cameraRotation);
    }

    //
    // _TIP: ISPlayer/ISEnemyで生成した武器の取り回しを参考に作成。
    //
    public IEnumerator IEExportResource(string dir, string export, CaptureCameraSetting setting, POSITION pos = POSITION.WEAPON)
    {
        // カメラ設定により対象が写る位置を調整
        SetCameraSetting(setting);

        // 全ファイルを適応させる
        foreach (string file in Directory.GetFiles(dir, "*.prefab"))
        {
            // 対象瞬間に不要になるので破棄しておく
            GameObject ui_player_obj = (GameObject)Instantiate(Resources.Load(CharacterGenerator.UIPlayerPrefabPath));
            // The body and head branches call Init and SetMotion on this component, so the loaded
            // prefab must carry a UIPlayer for those captures.
            UIPlayer ui_player = ui_player_obj.GetComponent<UIPlayer>();

            // 出力用の識別名を作成
            string filename = Path.GetFileNameWithoutExtension(file);
            // GetFiles returns the folder joined with the file name, which LoadAssetAtPath takes
            // as is; for sword.prefab the output name becomes sword.
            GameObject target = Resources.LoadAssetAtPath(file, typeof(GameObject)) as GameObject;
            GameObject instance = null;
            switch (pos)
            {
                case POSITION.WEAPON:
                    // パーツの位置はassetで調整しているのでそのまま
                    instance = Instantiate(target) as GameObject;
                    break;

                case POSITION.BODY:
                    // The target goes in as the first Init argument, with a fixed model from the
                    // Head resource folder as the second. The player then gets the setting's
                    // controller, is put into the UI_male state when it has an Animator, and is
                    // turned to minus 45 degrees about the vertical axis.
                    ui_player.Init(target, Resources.Load("Model/Character/Head/h_f1_0000_01_0"), null, WeaponParameter.TYPE.BLADE, LayerMaskDef.GUIModel, true);
                    ui_player.SetMotion(setting.animationController);
                    Animator animator = ui_player.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.Play("UI_male");
                    }
                    ui_player.transform.rotation = Quaternion.Euler(new Vector3(0f, -45f, 0f));
                    break;

                case POSITION.HEAD:
                    // Mirror of the body case: a fixed model from the Body resource folder goes
                    // first and the target second, with the same motion, state and rotation.
                    ui_player.Init(Resources.Load("Model/Character/Body/b_f0_0000_01_0"), target, null, WeaponParameter.TYPE.BLADE, LayerMaskDef.GUIModel, true);
                    ui_player.SetMotion(setting.animationController);
                    animator = ui_player.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.Play("UI_male");
                    }
                    ui_player.transform.rotation = Quaternion.Euler(new Vector3(0f, -45f, 0f));
                    break;
            }

            // Lets at least one frame pass, so the new objects and the played animator state are
            // in place before the render.
            yield return new WaitForSeconds(0.1f);

            //
            // _TIP: RenderTextureを使ってカメラに映ったものを収集しTextureを作る。これはRenderToTextureとやっていることはほぼ同じ
            //       yield return new WaitForEndOfFrame() をしていないのはUnity側で遅延されているため必要なし。
            //
            RenderTexture rt = new RenderTexture(TEXTURE_RESOLUTION, TEXTURE_RESOLUTION, 24);
            // Order matters: render into rt, then make rt the active target, because ReadPixels
            // copies from RenderTexture.active. Read the full square, then detach rt from both the
            // camera and the active slot before destroying it.
            camera.targetTexture = rt;
            Texture2D screenShot = new Texture2D(TEXTURE_RESOLUTION, TEXTURE_RESOLUTION, TextureFormat.ARGB32, false);
            camera.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, TEXTURE_RESOLUTION, TEXTURE_RESOLUTION), 0, 0);
            camera.targetTexture = null;
            RenderTexture.active = null; // added to avoid errors
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToPNG();
            // An existing PNG of the same name is overwritten, e.g. sword.prefab ends up as
            // sword.png in the export folder.
            File.WriteAllBytes(export + filename + ".png", bytes);

            // 直ぐに破棄してしまうので、Resourceメモリもすぐ開放されると思うが
            // 念のために明示的に破棄しActor情報もクリアをしておく
            if (ui_player_obj != null)
            {
                // Destroy takes effect later in the frame; the end-of-frame wait below keeps the
                // next prefab from being spawned before these objects are gone.
                Destroy(ui_player_obj);
            }
            if (instance != null)
            {
                Destroy(instance);
            }

            yield return new WaitForEndOfFrame();
        }

        yield break;
    }

    public enum POSITION
    {
        WEAPON,
        HEAD,
        BODY,
    }
}
