/*
 * Switches a character's renderer materials to rarefy shader variants, changing only materials
 * whose name prefix before the first underscore matches the model name's prefix. The model name's
 * fifth underscore field decides whether the distortion effect is used, and useScaleModifier both
 * selects the outline variant and adds or re-initializes an UnlitRarefyScaleModifier. Shaders and
 * the distortion texture load from Resources on first use and stay cached in static fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CharacterModelUtil
{
    private const int RAREFY_SEPARATED_INDEX = 4;
    private const string BODY_ID = "b";
    private const string HEAD_ID = "h";
    private const string WEAPON_ID = "w";
    private const string ENEMY_ID = "e";

    private const char SEPARATOR = '_';

    private const string RAREFY_SHADER_NAME = "Custom/UnlitRarefy";
    private const string RAREFY_INGAME_SHADER_NAME = "Custom/UnlitRarefyInGame";
    private const string DEFAULE_SHADER_NAME = "Unlit/Texture";

    private const string DISTORTION_PATH = "Effects/body_eff_tex/distortion_tex";

    private static Shader rarefyShader;
    private static Shader rarefyInGameShader;
    private static Texture distortion;

    //コスチュームのモデルを変更する際は、再変更のためシェーダーを設定し直す必要がある。
    public static bool CheckAndSetRarefyShader(string modelName, IEnumerable<Renderer> renderers, bool useScaleModifier = true)
    {

        if (!renderers.Any())
        {
            Debug.LogWarning("Renderer not found");
            return false;
        }

        if (string.IsNullOrEmpty(modelName))
        {
            Debug.LogWarning("model name is empty");
            return false;
        }

        if (modelName.Contains("/"))
        {
            // Only the last path segment is kept, so "a/b/c_1" becomes "c_1".
            modelName = modelName.Split('/').LastOrDefault();
        }

        foreach (var rend in renderers)
        {
            foreach (var mat in rend.sharedMaterials)
            {
                // For example a model "h_01" matches material "h_skin" but not "b_skin"; a name
                // with no underscore is compared whole.
                if (ParseHeader(modelName) != ParseHeader(mat.name))
                {
                    continue;
                }

                var useRarefy = NeedUseRarefyShader(modelName);
                // The outline variant and the scale modifier are tied to the same flag.
                var useOutline = useScaleModifier;

                ReplaceShader(mat, useOutline, useRarefy);

                if (useScaleModifier)
                {
                    // This runs once per matching material, so a renderer with several matches
                    // gets Init called again.
                    AddScaleModifier(rend.gameObject);
                }
            }
        }
        return true;
    }

    private static void AddScaleModifier(GameObject target) {
        var scale = target.GetComponent<UnlitRarefyScaleModifier>();
        if(scale == null) {
            target.AddComponent<UnlitRarefyScaleModifier>();
        }else {
            scale.Init();
        }
    }

    private static void ReplaceShader(Material mat, bool useOutline, bool needUseRarefy)
    {
        // 通常, 薄塗り共に不要な場合はデフォルトの場合。
        if (!needUseRarefy && !useOutline)
        {
            mat.shader = Shader.Find(DEFAULE_SHADER_NAME);
            return;
        }

        // 初めにシェーダーアウトラインつけない場合
        if(!useOutline) {
            if (rarefyInGameShader == null) {
                rarefyInGameShader = Resources.Load("Shaders/UnlitRarefyInGame") as Shader;
            }
            mat.shader = rarefyInGameShader;
            SetMaterialProperties(mat, needUseRarefy);
        }else if(useOutline) {

            if (rarefyShader == null)
            {
                rarefyShader = Resources.Load("Shaders/UnlitRarefy") as Shader;
            }
            mat.shader = rarefyShader;
            SetMaterialProperties(mat, needUseRarefy);
            mat.SetFloat("_Outline", 0.003f);
        }
    }

    //使用するマテリアルに、設定されているパラメータを反映。
    //これは事前に設定しておけず、使うときに変更する必要がある。
    private static void SetMaterialProperties(Material mat, bool rarefy)
    {

        // Shared materials are edited in place, so this reaches every renderer using them; once
        // _Intensity has been zeroed, later calls also treat rarefy as off and skip the distortion
        // texture.
        if (mat.GetFloat("_Intensity") == 0)
        {
            rarefy = false;
        }
        else if (!rarefy)
        {
            mat.SetFloat("_Intensity", 0);
        }

        if (rarefy)
        {
            if (distortion == null)
            {
                distortion = Resources.Load(DISTORTION_PATH) as Texture;
            }
            mat.SetTexture("_Distortion", distortion);
        }
    }

    // 薄塗りシェーダーを使うか
    // index 4 が 1 なら true, それ以外なら false
    private static bool NeedUseRarefyShader(string modelName)
    {
        // For "x_a_b_c_1" field 4 is "1", giving true; a name with fewer than five fields gives
        // false.
        string[] nameSplit = modelName.Split(SEPARATOR);
        if (nameSplit.Length <= RAREFY_SEPARATED_INDEX)
        {
            return false;
        }

        if (nameSplit[RAREFY_SEPARATED_INDEX] == "1")
        {
            return true;
        }

        return false;
    }
    
    //名前の先頭かによる判定
    private static string ParseHeader(string name)
    {
        return name.Split(SEPARATOR).FirstOrDefault();
    }
    
}
