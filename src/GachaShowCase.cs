/*
 * Runs a gacha showcase that owns one display car and reveals the display objects under
 * displayObjectsRoot, either tweened or snapped to their end state. It also rotates equipment ads
 * through an info pane and mannequin previews. SetEquipmentsForAds groups equipment into
 * AdDefinitions and resets both ad indices. StartOpen then shows the current ad and restarts
 * UpdateAdCoroutine, which advances those indices every changeAdInterval seconds.
 * SetDisplayCarModel must come before any member that touches the car, since those read
 * m_gachaDisplayCar without a null check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Inspector row of per-step layout values, listed through displayStandStepDefinitions.
/// </summary>
[Serializable]
public class GachaDisplayStandStepDefinition
{
    [SerializeField]
    private string name;
    public float offsetY;
    public int rowCount = 1;
    public float itemScale = 0.75f;
    public float intervalX = 80f;
}

public class GachaShowCase : MonoBehaviour
{
    public List<GachaDisplayStandStepDefinition> displayStandStepDefinitions;
    
    // Display car.
    private GachaDisplayCar m_gachaDisplayCar;
    [SerializeField]
    private GameObject displayObjectsRoot;

    [SerializeField]
    private GachaShowCaseEquipmentInfoPane infoPaneWith1Item;

    [SerializeField]
    private GachaShowCaseEquipmentInfoPane infoPaneWith2Item;

    [SerializeField]
    private Transform gachaDisplayCarLocator;

    [SerializeField]
    private Transform showCaseCenterPosition;

    /// <summary>Ad情報を何秒毎に更新するかのインターバル [s].</summary>
    [SerializeField]
    private float changeAdInterval = 3f;

    /// <summary>Adウィンドウを使うかどうか.</summary>
    [SerializeField]
    private bool useAdWindow = true;

    /// <summary>
    /// Both arrays are filled on first read by displayObjects and equipmentDetailModels and reused
    /// afterwards.
    /// </summary>
    private GachaShowCaseDisplayObject[] _displayObjects;
    private EquipmentDetailModel[] _equipmentDetailModels;

    /// <summary>The current ad definition index.
    /// </summary>
    private int currentAdDefinitionIndex;

    /// <summary>The current ad equipment index.
    /// </summary>
    private int currentAdEquipmentIndex;

    /// <summary>表示するのに必要なequipmentModels.
    /// </summary>
    private List<AdDefinition> adDefinitions;

    /// <summary>The chara models.
    /// </summary>
    private CharaModels charaModels;

    public void SetEquipmentsForAds(List<EquipmentModel> equipmentModels, CharaModels charaModels)
    {
        // Calling this again restarts the rotation at the first equipment of the first definition.
        // A null list throws inside CreateDefinitionsFromEquipments.
        this.adDefinitions = AdDefinition.CreateDefinitionsFromEquipments(equipmentModels);
        this.charaModels = charaModels;
        this.currentAdDefinitionIndex = 0;
        this.currentAdEquipmentIndex = 0;
    }

    public void SetDisplayCarModel(GachaDisplayCar carModel)
    {
        // The previous car is destroyed before the new one is stored, so the showcase holds one
        // car at a time.
        this.ClearDisplayCar();

        this.m_gachaDisplayCar = carModel;

        foreach (Renderer _renderer in m_gachaDisplayCar.GetComponentsInChildren<Renderer>(true))
        {
            // Each shared material's shader is replaced by whatever Shader.Find returns for the
            // same name. Because sharedMaterial is edited, every renderer using that material sees
            // the change.
            _renderer.sharedMaterial.shader = Shader.Find(_renderer.sharedMaterial.shader.name);
        }
    }

    public void HideWithoutCar()
    {
        // The car stays visible while the display objects and both info panes are hidden.
        m_gachaDisplayCar.gameObject.SetActive(true);
        displayObjectsRoot.gameObject.SetActive(false);
        infoPaneWith1Item.gameObject.SetActive(false);
        infoPaneWith2Item.gameObject.SetActive(false);
    }

    public void SetDisplayCarInitialTransform()
    {
        m_gachaDisplayCar.transform.parent = null;
        m_gachaDisplayCar.transform.ClearLocal();
        // Detached to the scene root and put on the Default layer.
        m_gachaDisplayCar.gameObject.SetLayer(LayerMaskDef.Default);
    }

    public void SetDisplayCarUITransform()
    {
        m_gachaDisplayCar.transform.parent = gachaDisplayCarLocator;
        m_gachaDisplayCar.transform.ClearLocal();
        // Parented under gachaDisplayCarLocator and given the showcase's own layer, so it renders
        // together with the showcase.
        m_gachaDisplayCar.gameObject.SetLayer(gameObject.layer);
    }

    /// <summary>
    /// Starts the open animation with display objects
    /// </summary>
    public void StartOpen(Action onFinished, bool withAnimation = true)
    {
        displayObjectsRoot.gameObject.SetActive(true);

        if (withAnimation)
        {
            // If the showcase is inactive, no coroutine can start, so the tweens don't play and
            // onFinished is never called.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(this.OpeningAnimation(onFinished));
            }
        }
        else
        {
            foreach (GachaShowCaseDisplayObject displayObject in displayObjects)
            {
                displayObject.Appear(false);
            }

            // Only the first Animation found under the car is used, and a car without one is left
            // as it is.
            Animation[] anims = m_gachaDisplayCar.GetComponentsInChildren<Animation>(true);

            if (anims.Length > 0)
            {
                Animation anim = anims[0];

                anim.Play("open", PlayMode.StopAll);

                foreach (AnimationState state in anim)
                {
                    // Setting every state's normalizedTime to 1 right after Play puts the car
                    // straight into the last pose of "open".
                    state.normalizedTime = 1f;
                }
            }


            if (onFinished != null)
            {
                onFinished();
            }
        }

        // An ad is shown only when definitions exist and the current index is in range.
        // ShowInfoPane also needs currentAdEquipmentIndex to be valid for that definition.
        if (this.adDefinitions != null && this.adDefinitions.Count > this.currentAdDefinitionIndex)
        {
            this.ShowInfoPane(this.adDefinitions[this.currentAdDefinitionIndex], withAnimation);
            this.ShowAdModel(this.adDefinitions[this.currentAdDefinitionIndex], withAnimation);
        }

        // Adの表示を1画面あたりchangeAdIntervalかけてローテーション
        if (gameObject.activeInHierarchy)
        {
            // The coroutine is stopped by name before being started by name. Repeated StartOpen
            // calls therefore leave one rotation running, with its interval timer restarted.
            this.StopCoroutine("UpdateAdCoroutine");
            this.StartCoroutine("UpdateAdCoroutine");
        }
    }

    private IEnumerator OpeningAnimation(Action onFinished)
    {
        var totalDuration = 0f;
        // The wait covers the slowest object: one with delay 0.5 and duration 1.0 and another with
        // 0 and 1.2 give a 1.5 second wait.
        foreach (GachaShowCaseDisplayObject displayObject in displayObjects)
        {
            displayObject.gameObject.SetActive(true);
            // POPUP tweens start from this point, so it has to be assigned before Appear.
            displayObject.tweenCenterPosition = showCaseCenterPosition;
            displayObject.Appear(true);

            if (displayObject.Duration > totalDuration)
            {
                totalDuration = displayObject.Duration;
            }
        }

        yield return new WaitForSeconds(totalDuration);

        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>Adを表示する.</summary>
    /// <param name="adDefinition">表示するAdの情報.</param>
    /// <param name="withTween">演出をしながら表示するかどうか.</param>
    private void ShowInfoPane(AdDefinition adDefinition, bool withTween)
    {
        // Only the equipment at currentAdEquipmentIndex is shown, always in the one-item pane.
        var e = adDefinition.equipments[this.currentAdEquipmentIndex];
        this.infoPaneWith1Item.gameObject.SetActive(true);
        this.infoPaneWith2Item.gameObject.SetActive(false);

        this.infoPaneWith1Item.SetItems(new List<EquipmentModel>() { e }, new List<EQUIPMENT_TYPE>() { e.GetEquipmentType() });

        if (withTween)
        {
            // The hide tween plays first, and the show tween starts from its completion callback.
            this.infoPaneWith1Item.HideTween(delegate(GameObject obj)
            {
                this.infoPaneWith1Item.ShowTween();
            });
        }
    }

    /// <summary>Adを表示する.</summary>
    /// <param name="adDefinition">表示するAdのequipment.</param>
    /// <param name="withTween">演出をしながら表示するかどうか.</param>
    private void ShowAdModel(AdDefinition adDefinition, bool withTween)
    {
        // Every EquipmentDetailModel under the root is re-initialized and loads the same ad.
        foreach (EquipmentDetailModel detailModel in this.equipmentDetailModels)
        {
            // 装備.
            var weapon = adDefinition.Weapon;
            var head = adDefinition.Head;
            var body = adDefinition.Body;

            detailModel.Init();
            // The mannequin follows the definition's Gender, and any part the definition lacks is
            // passed as null.
            detailModel.SetModelInfo(
                CharaModel.GetMannequinModel(adDefinition.Gender, charaModels),
                weapon != null ? weapon.ToWeaponModel() : null,
                head != null ? head.ToHeadModel() : null,
                body != null ? body.ToBodyModel() : null,
                WeaponParameter.TYPE.NONE
            );

            // 読み込むマネキンを表示するAdの種類別で異なるので調べる
            var equipmentType = EQUIPMENT_TYPE.UNKNOWN;
            switch (adDefinition.Type)
            {
            case AdDefinition.AD_TYPE.WEAPON:
                equipmentType = EQUIPMENT_TYPE.WEAPON;

                // 武器で表示だと正面を向いてなくておかしい、なぜか.
                // しょうがないからインスペクタから弄って正面向けるまでRotationをいじる.
                detailModel.transform.localRotation = Quaternion.Euler(new Vector3(-60F, 0F, 0f));
                // Weapon ads are turned -60 degrees on X and set to local Y 0.
                detailModel.transform.localPosition = detailModel.transform.localPosition.MergeY(0F);
                break;
            case AdDefinition.AD_TYPE.HEAD_BODY:
                // A HEAD_BODY ad loads as BODY even when the definition holds only a head.
                equipmentType = EQUIPMENT_TYPE.BODY;

                // 頭はマネキンに付けられないので、顔だけ前を向かせて腰から上で位置調整する.
                detailModel.transform.localRotation = Quaternion.Euler(new Vector3(0F, 180F, 0f));
                // The -95 drop is divided by the model's own lossyScale.y, so with a lossyScale.y
                // of 0.5 the local Y becomes -190.
                detailModel.transform.localPosition = detailModel.transform.localPosition.MergeY(-95F / detailModel.transform.lossyScale.y);
                break;
            default:
                break;
            }

            // Loads on the GUI layer, and the completion callback does nothing.
            detailModel.StartLoad(equipmentType, LayerMaskDef.GUI, delegate(GameObject obj)
            {
            });
        }
    }

    /// <summary>表示に必要なEquipmentModelを定期的に変更する.</summary>
    private IEnumerator UpdateAdCoroutine()
    {
        // Loops until it is stopped by name or its GameObject is deactivated or destroyed, since
        // Unity ends coroutines then.
        while (true)
        {
            // 待つ.
            yield return new WaitForSeconds(this.changeAdInterval);

            // 失敗してたり対象がないときはskip.
            if (this.adDefinitions == null || this.adDefinitions.Count <= this.currentAdDefinitionIndex)
            {
                continue;
            }

            // 異なるEquipmentのAdを交互に移動させる.
            var currentDefinition = this.adDefinitions[this.currentAdDefinitionIndex];
            // A single definition with a single equipment has nothing to rotate to, so the screen
            // stays as it is.
            if (this.adDefinitions.Count <= 1 && currentDefinition.equipments.Count <= 1)
            {
                // 画面一つだけだから交互に移動しなくてよい.
                continue;
            }

            // With definitions A (head, body) and B (weapon), successive ticks show A's body, then
            // B's weapon with a new model load, then A's head again.
            this.currentAdEquipmentIndex += 1;
            if (currentDefinition.equipments.Count <= this.currentAdEquipmentIndex)
            {
                // i番目のdefinitionのAdを表示したのでi+1番目に移動させる.
                if (2 <= this.adDefinitions.Count)
                {
                    // The modulo wraps from the last definition back to the first.
                    this.currentAdDefinitionIndex = (this.currentAdDefinitionIndex + 1) % this.adDefinitions.Count;
                    this.currentAdEquipmentIndex = 0;

                    currentDefinition = this.adDefinitions[this.currentAdDefinitionIndex];
                    this.ShowAdModel(currentDefinition, true);
                }
                else
                {
                    // With one definition, only the pane cycles, with two equipments going 0, 1,
                    // 0, and the mannequin is not reloaded.
                    this.currentAdEquipmentIndex %= currentDefinition.equipments.Count;
                }
            }

            this.ShowInfoPane(currentDefinition, true);
        }
    }

    private void ClearDisplayCar()
    {
        if (this.m_gachaDisplayCar != null)
        {
            // Object.Destroy takes effect at the end of the frame, but the field is cleared at
            // once.
            GameObject.Destroy(this.m_gachaDisplayCar.gameObject);
        }

        this.m_gachaDisplayCar = null;
    }

    public Transform ShowCaseCenterPosition { get { return this.showCaseCenterPosition; } }

    public GachaDisplayCar gachaDisplayCar { get { return this.m_gachaDisplayCar; } }

    /// <summary>
    /// Cached on first read and includes inactive children, so objects added under the root later
    /// are not picked up.
    /// </summary>
    private GachaShowCaseDisplayObject[] displayObjects
    {
        get
        {
            if (this._displayObjects == null)
            {
                this._displayObjects = displayObjectsRoot.GetComponentsInChildren<GachaShowCaseDisplayObject>(true);
            }
            return this._displayObjects;
        }
    }

    private EquipmentDetailModel[] equipmentDetailModels
    {
        get
        {
            if (this._equipmentDetailModels == null)
            {
                this._equipmentDetailModels = displayObjectsRoot.GetComponentsInChildren<EquipmentDetailModel>(true);
            }
            return this._equipmentDetailModels;
        }
    }

    /// <summary>
    /// One ad screen: a single weapon, or a head and/or body shown together on one mannequin.
    /// </summary>
    public class AdDefinition
    {
        public enum AD_TYPE
        {
            WEAPON,
            HEAD_BODY,
        }

        public List<EquipmentModel> equipments = new List<EquipmentModel>();

        /// <summary>EquipmentModelsを解析してAdDefinitionを作る.</summary>
        public static List<AdDefinition> CreateDefinitionsFromEquipments(List<EquipmentModel> equipments)
        {
            // Walks the list once, consuming the item after each head or body. Types other than
            // weapon, head and body are skipped, unless they are consumed as that next item, in
            // which case they get their own definition.
            var definitions = new List<AdDefinition>();

            var enumerator = equipments.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var equipment = enumerator.Current;
                var equipmentType = equipment.GetEquipmentType();
                if (equipmentType == EQUIPMENT_TYPE.WEAPON)
                {
                    // weaponの場合はdefinitionにそれだけ追加.
                    var definition = new AdDefinition();
                    definition.equipments = new List<EquipmentModel> { equipment };
                    definitions.Add(definition);
                }
                else if (equipmentType == EQUIPMENT_TYPE.HEAD || equipmentType == EQUIPMENT_TYPE.BODY)
                {
                    // 手前がhead or bodyならnextを取る.
                    var definition = new AdDefinition();
                    definition.equipments = new List<EquipmentModel> { equipment };

                    if (enumerator.MoveNext())
                    {
                        // nextがいたなら分岐.
                        // bodyとheadで作成者別ならセットにする.
                        var tempEquipment = enumerator.Current;
                        var tempEquipmentType = tempEquipment.GetEquipmentType();
                        // Pairs only a head with a body, in either order, of the same gender. For
                        // example, [Head m, Body m, Weapon, Body f, Head m] gives {Head, Body},
                        // {Weapon}, {Body f} and {Head m}.
                        var isSameCreator = (
                            equipmentType == EQUIPMENT_TYPE.HEAD &&
                            tempEquipmentType == EQUIPMENT_TYPE.BODY ||
                            equipmentType == EQUIPMENT_TYPE.BODY &&
                            tempEquipmentType == EQUIPMENT_TYPE.HEAD
                        ) && equipment.gender == tempEquipment.gender;
                        if (isSameCreator)
                        {
                            definition.equipments.Add(tempEquipment);
                            definitions.Add(definition);
                        }
                        else
                        {
                            // 違う場合は新しいdefinitionを作成させる.
                            definitions.Add(definition);

                            // The consumed item gets a definition of its own and is not tried as a
                            // partner for the item after it.
                            var definition2 = new AdDefinition();
                            definition2.equipments = new List<EquipmentModel> { tempEquipment };
                            definitions.Add(definition2);
                        }
                    }
                    else
                    {
                        // nextがいなかったならhead or bodyだけ表示の型にする.
                        definitions.Add(definition);
                        // Nothing follows, so the walk ends here.
                        break;
                    }
                }
            }

            return definitions;
        }

        /// <summary>適用するAdのタイプ.</summary>
        public AD_TYPE Type
        {
            get
            {
                // TrueForAll is true for an empty list, so an empty definition counts as WEAPON,
                // and any head or body makes it HEAD_BODY.
                var isWeaponOnly = equipments.TrueForAll(e => e.GetEquipmentType() == EQUIPMENT_TYPE.WEAPON);
                if (isWeaponOnly)
                {
                    return AD_TYPE.WEAPON;
                }

                return AD_TYPE.HEAD_BODY;
            }
        }

        public GENDER Gender
        {
            get
            {
                // The head's gender wins over the body's, and a weapon-only definition gives
                // UNKNOWN.
                if (this.Head != null)
                {
                    return (GENDER)this.Head.gender;
                }

                if (this.Body != null)
                {
                    return (GENDER)this.Body.gender;
                }

                return GENDER.UNKNOWN;
            }
        }

        public EquipmentModel Weapon
        {
            get
            {
                // Find returns the first match or null, and Head and Body below work the same way.
                return equipments.Find(e => e.GetEquipmentType() == EQUIPMENT_TYPE.WEAPON);
            }
        }

        public EquipmentModel Head
        {
            get
            {
                return equipments.Find(e => e.GetEquipmentType() == EQUIPMENT_TYPE.HEAD);
            }
        }

        public EquipmentModel Body
        {
            get
            {
                return equipments.Find(e => e.GetEquipmentType() == EQUIPMENT_TYPE.BODY);
            }
        }
    }
}
