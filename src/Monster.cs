/*
 * Base for monsters built from preloaded resources. GetResourceLoadingCommands lists the model and
 * animator controller that a subtype names. Init expects ResourceHolders to hold entries keyed by
 * those same paths; it then instantiates the model under the character, attaches the controller
 * and hangs any per-bone prefabs. Subtypes supply paths by overriding the virtual members, where
 * null means none. GetBone resolves aliases and caches the bones it finds.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections;

public abstract class Monster : CharacterBase
{
    protected Monster() { }

    #region Resource paths
    public int VariationNo = 0;
    public override string DisplayName
    {
        get
        {
            return GameString.GetStringInGame(Parameter.NameKeyString);
        }
    }
    public MonsterParameter Parameter
    {
        get
        {
            return (MonsterParameter)base.Parameter;
        }
    }
    public Logic_Monster_Status Status
    {
        get
        {
            return (Logic_Monster_Status)base.Status;
        }
    }
    public string CurrentModelPath
    {
        get
        {
            return this.GetModelPath(Parameter.CharaType);
        }
    }
    public virtual string GetModelPath(CHARA_TYPE char_type)
    {
        return null;
    }
    public virtual string AnimatorControllerPath
    {
        get
        {
            return null;
        }
    }

    protected virtual Dictionary<string, string> BoneNamesForAliases
    {
        get
        {
            return null;
        }
    }

    protected virtual IEnumerable<KeyValuePair<string, string>> PrefabPathsForBoneNames
    {
        get
        {
            return null;
        }
    }
    #endregion

    /// <summary>
    /// Paths come from the passed parameter rather than the monster's own. Null or empty paths are
    /// skipped, so a subtype that overrides neither path yields no commands.
    /// </summary>
    public virtual IEnumerable<LoadCommand> GetResourceLoadingCommands(MonsterParameter parameter)
    {
        var modelPath = GetModelPath(parameter.CharaType);
        if (!string.IsNullOrEmpty(modelPath))
        {
            yield return new LoadCommand(modelPath, 1, false);
        }

        if (!string.IsNullOrEmpty(AnimatorControllerPath))
        {
            yield return new LoadCommand(AnimatorControllerPath, 1, true);
        }

    }

    public override BattleCharacterStats GetStats()
    {
        var stats = base.GetStats();
        var applied = Parameter.AttackPowers;
        // Replaces the base stats' attack powers with this monster's AttackPowers, each cast to
        // float.
        stats.AttackPowers = applied.Select(value => (float)value).ToArray();
        return stats;
    }

    override protected void Init(CharacterParameter param)
    {
        base.Init(param);

        #region Initialize model
        if (CurrentModelPath != null)
        {
            // If the model is missing from ResourceHolders, an error is logged and Model is not
            // assigned here. The animator and bone-prefab steps below then skip it.
            if (ResourceHolders.ContainsKey(CurrentModelPath))
            {
                var rsc = ResourceHolders[CurrentModelPath].Resource;

                Model = ((GameObject)GameObject.Instantiate(rsc)).transform;
                Model.parent = CacheTrans;
                Model.localPosition = Vector3.zero;
                Model.localRotation = Quaternion.identity;
                Model.localScale = Vector3.one;

                var rnds = Model.GetComponentsInChildren<SkinnedMeshRenderer>();
                foreach (var rnd in rnds)
                {
                    // Each shared material's shader is swapped for the shader that Shader.Find
                    // returns under the same name. Shared materials are assets, so every renderer
                    // using them sees the change.
                    for (var i = 0; i < rnd.sharedMaterials.Count(); ++i)
                    {
                        rnd.sharedMaterials[i].shader = Shader.Find(rnd.sharedMaterials[i].shader.name);
                    }
                }
            }
            else
            {
                Debug.LogError(string.Format("The model `{0}' not found in ResourceHolders.", CurrentModelPath), this);
            }
        }

        if (Model && AnimatorControllerPath != null)
        {
            var animator = Model.GetComponent<Animator>();

            // The controller comes from the model's holder when that holder contains it. Otherwise
            // it comes from the holder stored under the controller's own path. Root motion is then
            // turned off.
            if (ResourceHolders[CurrentModelPath].Contains(AnimatorControllerPath))
            {
                animator.runtimeAnimatorController = (RuntimeAnimatorController)GameObject.Instantiate(ResourceHolders[CurrentModelPath].Load(AnimatorControllerPath));
            }
            else
            {
                animator.runtimeAnimatorController = (RuntimeAnimatorController)GameObject.Instantiate(ResourceHolders[AnimatorControllerPath].Resource);
            }

            animator.applyRootMotion = false;
        }
        #endregion Initialize model

        // Each prefab is instantiated and attached to its named bone with ClearLocal. If GetBone
        // finds no bone, the instance stays at the scene root.
        if (Model && PrefabPathsForBoneNames != null)
        {
            foreach (var pair in PrefabPathsForBoneNames)
            {
                var boneName = pair.Key;
                var prefabPath = pair.Value;
                var gameObject = (GameObject)GameObject.Instantiate(Resources.Load(prefabPath, typeof(GameObject)));
                var objTransform = gameObject.transform;
                var boneTransform = GetBone(boneName);
                if (boneTransform)
                {
                    objTransform.parent = boneTransform;

                    objTransform.ClearLocal();
                }
            }
        }

    }

    /// <summary>
    /// Returns null when there is no model. A cached bone is returned first. Otherwise an alias is
    /// swapped for its bone name and the model hierarchy is searched by that path. A hit is cached
    /// under the resolved name; a miss logs an error.
    /// </summary>
    protected Transform GetBone(string boneName)
    {
        if (Model == null)
        {
            return null;
        }

        if (_cachedBones.ContainsKey(boneName))
            return _cachedBones[boneName];

        if (BoneNamesForAliases != null)
        {
            if (BoneNamesForAliases.ContainsKey(boneName))
                boneName = BoneNamesForAliases[boneName];
        }

        var bone = Model.Find(boneName);
        if (bone)
        {
            _cachedBones[boneName] = bone;
            return bone;
        }
        else
        {
            Debug.LogError(string.Format("Bone `{0}' not found.", boneName), this);

            return null;
        }
    }

    #region To replace load manager user.
    /// <summary>
    /// Holders are keyed by resource path; Init reads them by CurrentModelPath and
    /// AnimatorControllerPath.
    /// </summary>
    public Dictionary<string, ResourceHolder> ResourceHolders
    {
        get
        {
            return resource_holders;
        }
        set
        {
            resource_holders = value;
        }
    }
    #endregion

    Dictionary<string, ResourceHolder> resource_holders = new Dictionary<string, ResourceHolder>();
    Dictionary<string, Transform> _cachedBones = new Dictionary<string, Transform>();
}
