/*
 * Builds and dresses a game character: it instantiates a template skeleton, swaps head and body
 * meshes onto that skeleton, then merges the part meshes into one skinned mesh a few elements per
 * FixedUpdate step. Equipment paths are queued in mrpQueue and applied one per physics step by
 * replace; the last one starts the staged combine, whose progress lives in the mcb fields, and
 * once the queue is drained setReady marks the ChaDirector ready. Weapons, headgear and hair are
 * instantiated, parented to bones or attach nodes, and their renderers, layers and shadows are set
 * per ChaDirector mode. createCharacter must run first, because it fills the bones, the bone-name
 * hash, the part renderers and chaAnimation that the other methods read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameDataEditor;

[AddComponentMenu("BlastBreaker/Unit/Character/Custom")]
public class ChaCustom : MonoBehaviour
{
    /// <summary>
    /// Shaped by createCollider; its radius and height also size the obstruct trigger box built in
    /// createObstructTrigger.
    /// </summary>
    public CharacterController chaControl;
    public ChaDirector chaDirector;
    public ChaEffect chaEffect;

    /// <summary>
    /// Never assigned directly; createCharacter broadcasts the template's ChaAnimation with
    /// SendMessage("getChaAnimation"), which lands in getChaAnimation at the end of this class.
    /// </summary>
    private ChaAnimation chaAnimation;

    /// <summary>
    /// Wrapper objects named R_Weapon / L_Weapon that equipWeapon creates around each weapon
    /// prefab; the renderer and lens-flare arrays below are filled from them so switchRenderers can
    /// show or hide a whole weapon at once.
    /// </summary>
    public GameObject wprObj;
    public GameObject wplObj;
    public Renderer[] wprRenderers;
    public Renderer[] wplRenderers;
    public LensFlare[] wprLensFlare;
    public LensFlare[] wplLensFlare;

    /// <summary>
    /// Damage controllers created by wpnAddController, only in Play mode outside the lobby and only
    /// for the hands the character config enables.
    /// </summary>
    public ChaWeaponControl wprControl;
    public ChaWeaponControl wplControl;

    /// <summary>
    /// Carry nodes are the W_R_Attach / W_L_Attach children of the attach prefab hung on B_Spine2;
    /// each flag records whether Find returned a node, and chkAttachWeapon reads it.
    /// </summary>
    bool wpnCarryAttachR = false;
    bool wpnCarryAttachL = false;
    Transform wpnCarryAttachRNode;
    Transform wpnCarryAttachLNode;
    /// <summary>
    /// Ready nodes are the B_R_Weapon / B_L_Weapon skeleton bones that hold weapons while fighting.
    /// </summary>
    bool wpnReadyAttachR = false;
    bool wpnReadyAttachL = false;
    public Transform wpnReadyAttachRNode;
    public Transform wpnReadyAttachLNode;

    /// <summary>
    /// Picks which node and flag pair the attach methods use.
    /// </summary>
    public enum weaponAttachSides
    {
        Right,
        Left
    }

    public enum weaponAttachTypes
    {
        Carry,
        Ready
    }

    /// <summary>
    /// Filled by equipWeapon from PreSetupWeapon and read by customBullet to restyle bullets fired
    /// from this hand.
    /// </summary>
    public bool wprBulletCustom = false;
    public Mesh wprBulletCustomMesh;
    public Material wprBulletCustomMaterial;
    public Material wprBulletCustomTrailMaterial;

    public bool wplBulletCustom = false;
    public Mesh wplBulletCustomMesh;
    public Material wplBulletCustomMaterial;
    public Material wplBulletCustomTrailMaterial;

    /// <summary>
    /// Set to the B_Head bone each time setHairStyle rebuilds the hair.
    /// </summary>
    public Transform hairRootBone;
    GameObject hairObj;

    /// <summary>
    /// The hair root transform that LateUpdate snaps back to a zero local position; the flag turns
    /// on once setHairStyle has built hair.
    /// </summary>
    Transform hairObjRoot = null;
    bool hairObjRoot_Available = false;
    static readonly Vector3 hairObjRoot_LocalPos = Vector3.zero;
    Vector3 hairObjRoot_CurrentPos = Vector3.zero;

    public SkinnedMeshRenderer hairRenderer;
    public Material hairMaterial;
    /// <summary>
    /// Filled from PreSetupHair in setHairStyle.
    /// </summary>
    [HideInInspector]
    public HairBoneControl[] hairControls;

    /// <summary>
    /// Template instance made in createCharacter; its worldToLocalMatrix defines the space the
    /// combined mesh is built in.
    /// </summary>
    [HideInInspector]
    public GameObject temObj;

    /// <summary>
    /// Part renderers from PreSetupCharacter; createCharacter gives slot 0 the head path and slot 1
    /// the body path.
    /// </summary>
    [HideInInspector]
    public SkinnedMeshRenderer[] chaPartRenderer;

    /// <summary>
    /// Single renderer that shows the merged mesh once the combine finishes; part renderers are
    /// hidden at that point.
    /// </summary>
    [HideInInspector]
    public SkinnedMeshRenderer chaCombineRenderer;
    private Material _chaMaterial;
    /// <summary>
    /// In Guest mode the material comes from ClientManager, looked up by the body equip id, so
    /// guests with the same body id get the same material; other modes keep a per-instance
    /// material.
    /// </summary>
    public Material chaMaterial
    {
        get
        {
            if (chaDirector.mode == ChaDirector.modes.Guest)
            {
                return ClientManager.main.guestsChaMaterialGet(chaDirector.equipId[1]);
            }
            else
            {
                return _chaMaterial;
            }
        }
        set
        {
            if (chaDirector.mode == ChaDirector.modes.Guest)
            {
                // In Guest mode the setter passes only the body equip id on to ClientManager.
                ClientManager.main.guestsChaMaterialSet(chaDirector.equipId[1]);
            }
            else
            {
                _chaMaterial = value;
            }
        }
    }
    /// <summary>
    /// Bind poses of the template skeleton, copied onto the combined mesh in phase 7 so its bone
    /// indices from recalBoneWeights line up with unitBones.
    /// </summary>
    Matrix4x4[] chaBindPoses;

    /// <summary>
    /// Each entry is the three strings handed to DataManager.assetLoad; FixedUpdate applies one
    /// entry per physics step through replace.
    /// </summary>
    public Queue<string[]> mrpQueue = new Queue<string[]>();
    /// <summary>
    /// Turned on by equipPart and createCharacter, off by FixedUpdate once the queue is empty.
    /// </summary>
    bool mrpEnabled = false;


    /// <summary>
    /// While true, FixedUpdate advances the combine by one step.
    /// </summary>
    bool mcbEnabled = false;
    /// <summary>
    /// Body equip id captured when the combine starts; phase 7 compares it with the current id to
    /// tell whether the body changed meanwhile.
    /// </summary>
    string mcbKey = string.Empty;
    /// <summary>
    /// One entry per part renderer, holding copies of its mesh arrays plus the matrices that move
    /// it into template space.
    /// </summary>
    MeshX.MCBInstance[] mcbInstances;
    /// <summary>
    /// Destination arrays sized in startCombine to the summed vertex and index counts of all parts.
    /// </summary>
    MeshX.MCBProduct mcbProduct;
    Mesh mcbMesh;
    /// <summary>
    /// Number of vertices (phases 0-4) or triangle indices (phase 6) processed per FixedUpdate
    /// step.
    /// </summary>
    static readonly int mcbVPF = 5;
    /// <summary>
    /// Stage: 0 positions, 1 normals, 2 tangents, 3 UVs, 4 bone weights, 5 mesh creation, 6
    /// triangle indices, 7 finish.
    /// </summary>
    int mcbPhase = 0;
    /// <summary>
    /// Index into mcbInstances of the part being copied.
    /// </summary>
    int mcbCurrent = 0;
    /// <summary>
    /// Vertex offset of the current part in the merged arrays; also added to its triangle indices
    /// in phase 6.
    /// </summary>
    int mcbOffset = 0;
    /// <summary>
    /// Index offset of the current part inside mcbProduct.triangles, advanced only in phase 6.
    /// </summary>
    int mcbTriangleOfs = 0;
    /// <summary>
    /// Position reached inside the current part; a step resumes from here.
    /// </summary>
    int mcbVPFOfs = 0;
    /// <summary>
    /// Scratch vectors reused in phase 2 to avoid building new vectors per tangent.
    /// </summary>
    private Vector3 combineTempV3 = Vector3.zero;
    private Vector4 combineTempV4 = Vector4.zero;

    /// <summary>
    /// Current headgear instance from equipHeadgear; its renderers and lens flares start disabled
    /// and setHeadDisplay enables them.
    /// </summary>
    public GameObject headObj;
    public Renderer[] headRenderers;
    public LensFlare[] headLensFlare;
    /// <summary>
    /// Per-person socket rules for the headgear, loaded in equipHeadgear; null when no socket asset
    /// exists, which makes setHeadDisplay fall back to B_Head.
    /// </summary>
    dbSocketElement headSocketData;

    public GameObject faceUpperObj;
    public Renderer[] faceUpperRenderers;
    public GameObject faceLowerObj;
    public Renderer[] faceLowerRenderers;
    public AnimationCurve faceBlinkCurve;

    /// <summary>
    /// Enabled for the ground shadow outside the costume stage when not in the lobby; LateUpdate
    /// then pins its height.
    /// </summary>
    private bool shadowEfxSnapGroundEnabled = false;
    private Transform shadowTransform;

    /// <summary>
    /// Template scale read from PreSetupCharacter and applied to temObj.
    /// </summary>
    private float unitScale = 1f;

    /// <summary>
    /// Once ready, weapon visibility is refreshed every frame: in Play it follows the animation
    /// clip triggers, in CostumeStage and Lobby both weapons stay shown.
    /// </summary>
    void Update()
    {
        if (chaDirector.isReady)
        {
            if (chaDirector.mode == ChaDirector.modes.Play)
            {
                updateWeaponDisplay();
            }
            else if ((chaDirector.mode == ChaDirector.modes.CostumeStage) || (chaDirector.mode == ChaDirector.modes.Lobby))
            {
                updateWeaponDisplayInCostumeMode();
            }
        }
    }

    void FixedUpdate()
    {
        // Body parts are applied one per physics step to spread instantiate and mesh swap cost
        // over several frames.
        if (mrpEnabled)
        {
            if (mrpQueue.Count > 0)
            {
                // Counting before Dequeue makes the flag true only for the last queued path, so
                // the combine starts once, after every part is in place; with two queued paths the
                // first gets false and the second true.
                int tMrpQueueCount = mrpQueue.Count;
                replace(mrpQueue.Dequeue(), (tMrpQueueCount == 1));
            }
            else
            {
                // An empty queue ends loading; setReady runs only for a character not yet ready,
                // so later re-equips do not repeat it.
                mrpEnabled = false;
                if (!chaDirector.isReady)
                    StartCoroutine(setReady());
            }
        }

        // Runs after the part queue in the same step, so a replace that restarts the combine takes
        // effect before this step's Combine.
        if (mcbEnabled)
        {
            Combine();
        }
    }

    void LateUpdate()
    {
        // Snaps the hair root back to the bone origin after animation each frame, so anything that
        // offsets its local position is undone before rendering.
        if (hairObjRoot_Available)
        {
            hairObjRoot_CurrentPos = hairObjRoot.localPosition;
            // The exact comparison writes only when some axis has moved, skipping the assignment
            // in the common case.
            if ((hairObjRoot_CurrentPos.x != 0) || (hairObjRoot_CurrentPos.y != 0) || (hairObjRoot_CurrentPos.z != 0))
            {
                hairObjRoot.localPosition = ChaCustom.hairObjRoot_LocalPos;
            }
        }

        // Keeps the ground shadow at world height 0.002 while the character moves vertically; x
        // and z still follow the parent.
        if (shadowEfxSnapGroundEnabled)
        {
            shadowTransform.position = new Vector3(shadowTransform.position.x,
                                                   0.002f,
                                                   shadowTransform.position.z);
        }
    }

    /// <summary>
    /// Slot mapping: 0 is the weapon, 1 the body, 2 the headgear; slot 3 and above do nothing. The
    /// item path comes from chaDirector.equipId at that slot.
    /// </summary>
    public void equip(int slotId)
    {
        if (slotId < 1)
        {
            equipWeapon(ClientManager.getPathChaWeapon(chaDirector.equipId[slotId]));
        }
        else if (slotId < 2)
        {
            equipPart(ClientManager.getPathChaEquip(chaDirector.equipId[slotId]));
        }
        else if (slotId < 3)
        {
            equipHeadgear(ClientManager.getPathChaEquip(chaDirector.equipId[slotId]));
        }
    }

    /// <summary>
    /// Same slot mapping as equip: 0 weapon, 1 body back to its naked mesh, 2 headgear removed.
    /// </summary>
    public void strip(int slotId)
    {
        if (slotId < 1)
        {
            stripWeapon(slotId);
        }
        else if (slotId < 2)
        {
            stripBody();
        }
        else if (slotId < 3)
        {
            stripHeadgear();
        }
    }

    /// <summary>
    /// Prepares the staged merge of all part meshes; Combine then does the work across FixedUpdate
    /// steps. Calling it again mid-run discards progress through clearCombine.
    /// </summary>
    public void startCombine()
    {
        clearCombine();

        mcbKey = getCombineKey();

        SkinnedMeshRenderer[] _chaPartRenderer = chaPartRenderer;
        // The matrix below is template-local from part-local: part local to world, then world to
        // temObj local, so the merged mesh sits in the template's space.
        Matrix4x4 _mtxT = temObj.transform.worldToLocalMatrix;

        mcbInstances = new MeshX.MCBInstance[_chaPartRenderer.Length];
        mcbProduct = new MeshX.MCBProduct();
        int _numVertices = 0, _numTriangle = 0;

        // For two parts of 300 and 500 vertices the totals come to 800, and part 1's data will
        // start at merged index 300.
        for (int i = 0; i < _chaPartRenderer.Length; i++)
        {
            mcbInstances[i] = new MeshX.MCBInstance();
            mcbInstances[i].vertexCount = _chaPartRenderer[i].sharedMesh.vertexCount;
            // Only submesh 0 is read, so triangleCount is the length of that submesh's index
            // array, three entries per triangle.
            mcbInstances[i].triangleCount = _chaPartRenderer[i].sharedMesh.GetTriangles(0).Length;

            mcbInstances[i].vertices = _chaPartRenderer[i].sharedMesh.vertices;
            mcbInstances[i].normals = _chaPartRenderer[i].sharedMesh.normals;
            mcbInstances[i].tangents = _chaPartRenderer[i].sharedMesh.tangents;
            mcbInstances[i].uv = _chaPartRenderer[i].sharedMesh.uv;
            mcbInstances[i].triangles0 = _chaPartRenderer[i].sharedMesh.GetTriangles(0);
            mcbInstances[i].SetBoneWeights(_chaPartRenderer[i].sharedMesh.boneWeights);


            mcbInstances[i].transform = _mtxT * _chaPartRenderer[i].transform.localToWorldMatrix;
            // Normals and tangents are moved with the inverse transpose so non-uniform scale in
            // the part transform keeps them perpendicular to the surface.
            mcbInstances[i].inverseTranspose = mcbInstances[i].transform.inverse.transpose;
            mcbInstances[i].renderer = _chaPartRenderer[i];

            _numVertices += mcbInstances[i].vertexCount;
            _numTriangle += mcbInstances[i].triangleCount;
        }

        // Counters restart here so the first Combine step begins at phase 0, part 0, index 0.
        mcbCurrent = 0;
        mcbPhase = 0;
        mcbOffset = 0;
        mcbTriangleOfs = 0;
        mcbVPFOfs = 0;

        // Buffers are allocated once at full size; each phase fills its own array a part at a
        // time.
        mcbProduct.vertices = new Vector3[_numVertices];
        mcbProduct.normals = new Vector3[_numVertices];
        mcbProduct.tangents = new Vector4[_numVertices];
        mcbProduct.uv = new Vector2[_numVertices];
        mcbProduct.boneWeights = new BoneWeight[_numVertices];
        mcbProduct.triangles = new int[_numTriangle];

        // Combine starts on the next FixedUpdate.
        mcbEnabled = true;
    }

    /// <summary>
    /// Only the body equip id forms the key, so phase 7 detects a body change but no other part.
    /// </summary>
    string getCombineKey()
    {
        return chaDirector.equipId[1].ToString();
    }

    /// <summary>
    /// Performs one step of the staged merge. A step copies at most mcbVPF items of the current
    /// part for the current attribute; when the part runs out it moves to the next part, and after
    /// the last part it advances to the next phase with offsets reset.
    /// </summary>
    void Combine()
    {
        int _numVerticesPerFrame = 0;
        bool _nextInstance = false;

        // Sets the end index for this step. For a part of 12 vertices the steps cover 0-5, 5-10,
        // then 10-12, where fewer than 5 remain, so the part is marked done; with exactly 10
        // vertices a third step finds 0 left and only advances.
        if (mcbPhase < 5)
        {
            _numVerticesPerFrame = mcbVPFOfs + mcbVPF;
            if ((mcbInstances[mcbCurrent].vertexCount - mcbVPFOfs) < mcbVPF)
            {
                _numVerticesPerFrame = mcbInstances[mcbCurrent].vertexCount;
                _nextInstance = true;
            }
        }
        else if (mcbPhase == 6)
        {
            _numVerticesPerFrame = mcbVPFOfs + mcbVPF;
            if ((mcbInstances[mcbCurrent].triangleCount - mcbVPFOfs) < mcbVPF)
            {
                _numVerticesPerFrame = mcbInstances[mcbCurrent].triangleCount;
                _nextInstance = true;
            }
        }


        if (mcbPhase == 0)
        {
            for (int i = mcbVPFOfs; i < _numVerticesPerFrame; i++)
            {
                // Positions are transformed as points so the part's translation applies.
                mcbProduct.vertices[i + mcbOffset] = mcbInstances[mcbCurrent].transform.MultiplyPoint(mcbInstances[mcbCurrent].vertices[i]);
                mcbVPFOfs++;
            }

            if (_nextInstance)
            {
                mcbVPFOfs = 0;
                mcbOffset += mcbInstances[mcbCurrent].vertexCount;

                // After the last part the vertex offset resets, since the next phase refills its
                // array from index 0.
                if (mcbCurrent == (mcbInstances.Length - 1))
                {
                    mcbCurrent = 0;
                    mcbOffset = 0;
                    mcbPhase++;
                }
                else
                {
                    mcbCurrent++;
                }
            }
        }

        else if (mcbPhase == 1)
        {
            for (int i = mcbVPFOfs; i < _numVerticesPerFrame; i++)
            {
                // Renormalized because the inverse transpose can change length under scale.
                mcbProduct.normals[i + mcbOffset] = mcbInstances[mcbCurrent].inverseTranspose.MultiplyVector(mcbInstances[mcbCurrent].normals[i]).normalized;
                mcbVPFOfs++;
            }

            if (_nextInstance)
            {
                mcbVPFOfs = 0;
                mcbOffset += mcbInstances[mcbCurrent].vertexCount;

                if (mcbCurrent == (mcbInstances.Length - 1))
                {
                    mcbCurrent = 0;
                    mcbOffset = 0;
                    mcbPhase++;
                }
                else
                {
                    mcbCurrent++;
                }
            }
        }

        else if (mcbPhase == 2)
        {
            for (int i = mcbVPFOfs; i < _numVerticesPerFrame; i++)
            {
                // Only xyz of the tangent is transformed as a direction; w keeps its original
                // value, since it carries the sign of the bitangent, not a direction.
                combineTempV3.x = mcbInstances[mcbCurrent].tangents[i].x;
                combineTempV3.y = mcbInstances[mcbCurrent].tangents[i].y;
                combineTempV3.z = mcbInstances[mcbCurrent].tangents[i].z;
                combineTempV3 = mcbInstances[mcbCurrent].inverseTranspose.MultiplyVector(combineTempV3).normalized;
                combineTempV4.x = combineTempV3.x;
                combineTempV4.y = combineTempV3.y;
                combineTempV4.z = combineTempV3.z;
                combineTempV4.w = mcbInstances[mcbCurrent].tangents[i].w;

                mcbProduct.tangents[i + mcbOffset] = combineTempV4;
                mcbVPFOfs++;
            }

            if (_nextInstance)
            {
                mcbVPFOfs = 0;
                mcbOffset += mcbInstances[mcbCurrent].vertexCount;

                if (mcbCurrent == (mcbInstances.Length - 1))
                {
                    mcbCurrent = 0;
                    mcbOffset = 0;
                    mcbPhase++;
                }
                else
                {
                    mcbCurrent++;
                }
            }
        }

        else if (mcbPhase == 3)
        {
            for (int i = mcbVPFOfs; i < _numVerticesPerFrame; i++)
            {
                // UVs need no transform and are copied as they are.
                mcbProduct.uv[i + mcbOffset] = mcbInstances[mcbCurrent].uv[i];
                mcbVPFOfs++;
            }

            if (_nextInstance)
            {
                mcbVPFOfs = 0;
                mcbOffset += mcbInstances[mcbCurrent].vertexCount;

                if (mcbCurrent == (mcbInstances.Length - 1))
                {
                    mcbCurrent = 0;
                    mcbOffset = 0;
                    mcbPhase++;
                }
                else
                {
                    mcbCurrent++;
                }
            }
        }

        else if (mcbPhase == 4)
        {
            for (int i = mcbVPFOfs; i < _numVerticesPerFrame; i++)
            {
                // Rewrites each influence's bone index from the part renderer's bone list to the
                // template's bone list by matching bone names, so every part skins against the
                // same bone array.
                mcbProduct.boneWeights[i + mcbOffset] = recalBoneWeights(mcbInstances[mcbCurrent].boneWeights[i], mcbInstances[mcbCurrent].BoneWeightIndex[i], chaDirector.unitBonesHash, mcbInstances[mcbCurrent].renderer.bones);
                mcbVPFOfs++;
            }

            if (_nextInstance)
            {
                mcbVPFOfs = 0;
                mcbOffset += mcbInstances[mcbCurrent].vertexCount;

                if (mcbCurrent == (mcbInstances.Length - 1))
                {
                    mcbCurrent = 0;
                    mcbOffset = 0;
                    mcbPhase++;
                }
                else
                {
                    mcbCurrent++;
                }
            }
        }

        else if (mcbPhase == 5)
        {
            // Built in one step once all vertex attributes are ready; triangles are gathered next
            // and attached in phase 7.
            mcbMesh = new Mesh();
            mcbMesh.name = "CombinedMesh";

            mcbMesh.vertices = mcbProduct.vertices;
            mcbMesh.normals = mcbProduct.normals;
            mcbMesh.tangents = mcbProduct.tangents;
            mcbMesh.uv = mcbProduct.uv;
            mcbMesh.subMeshCount = 1;

            mcbVPFOfs = 0;
            mcbCurrent = 0;
            mcbOffset = 0;

            mcbPhase++;
        }

        else if (mcbPhase == 6)
        {
            // Each part's indices are shifted by its vertex offset: if part 0 has 100 vertices,
            // index 7 of part 1 becomes 107 in the merged mesh.
            int[] _triangles = mcbInstances[mcbCurrent].triangles0;
            for (int i = mcbVPFOfs; i < _numVerticesPerFrame; i++)
            {
                mcbProduct.triangles[i + mcbTriangleOfs] = _triangles[i] + mcbOffset;
                mcbVPFOfs++;
            }

            if (_nextInstance)
            {
                mcbVPFOfs = 0;
                mcbOffset += mcbInstances[mcbCurrent].vertexCount;
                // The index offset grows by the part's index count and the vertex offset by its
                // vertex count, the two offsets tracking separate arrays.
                mcbTriangleOfs += mcbInstances[mcbCurrent].triangleCount;

                if (mcbCurrent == (mcbInstances.Length - 1))
                {
                    mcbCurrent = 0;
                    mcbOffset = 0;
                    mcbPhase++;
                }
                else
                {
                    mcbCurrent++;
                }
            }
        }

        else if (mcbPhase == 7)
        {
            // A body change since the combine began would leave the merged data stale; then the
            // part renderers are shown again and the combine restarts from phase 0.
            if (mcbKey == getCombineKey())
            {
                mcbMesh.SetTriangles(mcbProduct.triangles, 0);
                chaCombineRenderer.sharedMesh = mcbMesh;
                // Bind poses and bone weights are set after the mesh is on the renderer; both
                // match the template bones assigned right below.
                chaCombineRenderer.sharedMesh.bindposes = chaBindPoses;
                chaCombineRenderer.sharedMesh.boneWeights = mcbProduct.boneWeights;
                chaCombineRenderer.bones = chaDirector.unitBones;
                // Bounds are recomputed from the merged vertices.
                chaCombineRenderer.sharedMesh.RecalculateBounds();

                // Stops further steps and drops the working arrays before switching to the merged
                // renderer.
                clearCombine();
                rendererCombineEnabled();
            }
            else
            {
                updateEquipmentDisplay(true);
            }
        }
    }

    /// <summary>
    /// Resets every combine counter and buffer so a later startCombine begins from phase 0; also
    /// used to abandon a run when a new part is queued.
    /// </summary>
    void clearCombine()
    {
        mcbEnabled = false;
        StopCoroutine("startCombine");
        mcbInstances = null;
        mcbProduct = new MeshX.MCBProduct();
        mcbMesh = null;
        mcbPhase = 0;
        mcbCurrent = 0;
        mcbOffset = 0;
        mcbTriangleOfs = 0;
        mcbVPFOfs = 0;
    }

    /// <summary>
    /// Cancels any running combine, because the queued part will change the meshes; the combine
    /// restarts after the last queued part is applied.
    /// </summary>
    void equipPart(string[] path)
    {
        clearCombine();
        mrpQueue.Enqueue(path);
        mrpEnabled = true;
    }

    /// <summary>
    /// Applies one queued part: loads the equipment prefab, copies its skinned mesh and textures
    /// onto the matching part renderer, and optionally starts the combine. The temporary instance
    /// is always destroyed at the end.
    /// </summary>
    void replace(string[] path, bool startCombinePart)
    {
        // Instantiated far below the scene at y -1000, since the instance is only a source of data
        // and is destroyed within this call.
        GameObject _equipObj = Instantiate(DataManager.assetLoad<GameObject>(path[0], path[1], path[2]), new Vector3(0, -1000f, 0), Quaternion.identity) as GameObject;

        PreSetupEquipment _preSetupEquipment = _equipObj.GetComponent(typeof(PreSetupEquipment)) as PreSetupEquipment;

        // A prefab flagged sharedPrefab points to another prefab holding the real data; that one
        // is instantiated instead and its PreSetupEquipment used.
        if ((_preSetupEquipment != null) && _preSetupEquipment.sharedPrefab)
        {
            GameObject _equipObj_new = Instantiate(_preSetupEquipment.sharedPrefabTarget, new Vector3(0, -1000f, 0), Quaternion.identity) as GameObject;
            Destroy(_equipObj);

            _equipObj = _equipObj_new;
            _preSetupEquipment = _equipObj_new.GetComponent(typeof(PreSetupEquipment)) as PreSetupEquipment;
        }

        if (_preSetupEquipment != null)
        {
            // Takes the first SkinnedMeshRenderer found under the instance as the mesh source.
            SkinnedMeshRenderer _bodyMesh = _equipObj.GetComponentsInChildren(typeof(SkinnedMeshRenderer))[0] as SkinnedMeshRenderer;
            int partId = (int)_preSetupEquipment.part;

            // Bones are remapped by name onto the character skeleton before the mesh is swapped,
            // so the new mesh skins against the live bones.
            chaPartRenderer[partId].bones = replaceBones(_bodyMesh);
            chaPartRenderer[partId].sharedMesh = _bodyMesh.sharedMesh;

            // Material property names are built from the part enum name; for the Body part they
            // become _BodyTex, _BodyEfxTex and _BodyEfxParam. The parameter vector packs emission,
            // shininess and specular power into x, y and z.
            chaMaterial.SetTexture("_" + ((DataBaseCharacter.parts)partId).ToString() + "Tex", _preSetupEquipment.textureBase);
            chaMaterial.SetTexture("_" + ((DataBaseCharacter.parts)partId).ToString() + "EfxTex", _preSetupEquipment.textureEffect);
            chaMaterial.SetVector("_" + ((DataBaseCharacter.parts)partId).ToString() + "EfxParam", new Vector4(_preSetupEquipment.Emission, _preSetupEquipment.Shininess, _preSetupEquipment.SpecularPower, 0f));

            updateEquipmentDisplay(startCombinePart);
        }
        else
        {
            // Without PreSetupEquipment the part renderer is left unchanged and no combine starts
            // from this entry.
            Debug.Log("Equipment render data not found.");
        }

        Destroy(_equipObj);
    }

    /// <summary>
    /// Queues the naked body, then shows the part renderers and starts a combine at once; on the
    /// next FixedUpdate the queued replace runs first and, as the last queued item, restarts the
    /// combine on the new mesh.
    /// </summary>
    void stripBody()
    {
        equipPart(ClientManager.getPathChaNaked(chaDirector.chaPerson, chaDirector.chaType, DataBaseCharacter.parts.Body));
        updateEquipmentDisplay(true);
    }

    /// <summary>
    /// Shows the separate part renderers in place of the merged one, then optionally restarts the
    /// merge.
    /// </summary>
    public void updateEquipmentDisplay(bool startCombinePart)
    {
        rendererPartEnabled();
        if (startCombinePart)
            startCombine();
    }

    void rendererPartEnabled()
    {
        chaPartRenderer[0].enabled = true;
        // Body part renderer is shown only when equipId[1] is nonzero; the head renderer is always
        // shown.
        chaPartRenderer[1].enabled = (chaDirector.equipId[1] == 0) ? false : true;
        chaCombineRenderer.enabled = false;
    }

    /// <summary>
    /// Used once the merged mesh is ready; the merged renderer takes over from the two part
    /// renderers.
    /// </summary>
    void rendererCombineEnabled()
    {
        chaPartRenderer[0].enabled = false;
        chaPartRenderer[1].enabled = false;
        chaCombineRenderer.enabled = true;
    }

    /// <summary>
    /// Applies the common skinned-renderer setup: shadows on in Play and Lobby, off otherwise;
    /// fixed bounds; and the requested enabled state.
    /// </summary>
    void rendererSetting(SkinnedMeshRenderer skinRenderer, bool enabled)
    {
        if ((chaDirector.mode == ChaDirector.modes.Play) || (chaDirector.mode == ChaDirector.modes.Lobby))
        {
            skinRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            skinRenderer.receiveShadows = true;
            
        }
        else
        {
            skinRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            skinRenderer.receiveShadows = false;
        }
        skinRenderer.quality = SkinQuality.Auto;
        skinRenderer.updateWhenOffscreen = false;
        // Fixed local bounds: a 2-unit cube centred on the renderer origin. Since
        // updateWhenOffscreen is off, culling uses these bounds.
        skinRenderer.localBounds = new Bounds(Vector3.zero, Vector3.one * 2f);
        skinRenderer.enabled = enabled;
    }

    /// <summary>
    /// Maps each bone of an equipment renderer onto the character bone with the same name through
    /// unitBonesHash; a name absent from the hash makes the Dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    Transform[] replaceBones(SkinnedMeshRenderer skinRenderer)
    {
        Transform[] _newBones = new Transform[skinRenderer.bones.Length];

        for (int i = 0, loopTo = skinRenderer.bones.Length - 1; i <= loopTo; i++)
        {
            _newBones[i] = chaDirector.unitBones[chaDirector.unitBonesHash[skinRenderer.bones[i].name]];
        }

        return _newBones;
    }

    /// <summary>
    /// Replaces the four bone indices of one vertex. Each weightIndex entry picks a bone in the
    /// part's bone array, whose name is looked up in bonesHash to give the index in the template
    /// bones; the weights themselves are returned unchanged.
    /// </summary>
    BoneWeight recalBoneWeights(BoneWeight weights, int[] weightIndex, Dictionary<string, int> bonesHash, Transform[] bones)
    {
        weights.boneIndex0 = bonesHash[bones[weightIndex[0]].name];
        weights.boneIndex1 = bonesHash[bones[weightIndex[1]].name];
        weights.boneIndex2 = bonesHash[bones[weightIndex[2]].name];
        weights.boneIndex3 = bonesHash[bones[weightIndex[3]].name];
        return weights;
    }

    /// <summary>
    /// Sets the CharacterController to a 1-unit-tall, 0.25-radius capsule whose centre at y 0.5
    /// puts its bottom on the object's origin.
    /// </summary>
    public void createCollider()
    {
        chaControl.height = 1.0f;
        chaControl.radius = 0.25f;
        chaControl.slopeLimit = 45f;
        chaControl.stepOffset = 0.1f;
        chaControl.center = new Vector3(0.0f, 0.5f, 0.0f);
    }

    /// <summary>
    /// Adds a child trigger box matching the controller's footprint, with radius 0.25 and height 1
    /// giving a 0.5 x 1 x 0.5 box lifted by half its height. The kinematic, gravity-free rigidbody
    /// lets the trigger report overlaps without physics moving it, and the UnitObstruct links the
    /// box back to this character.
    /// </summary>
    void createObstructTrigger()
    {
        GameObject _obstructTrigger = new GameObject("Obstruct");
        _obstructTrigger.tag = "Obstruct";
        _obstructTrigger.layer = LayerMask.NameToLayer("ObstructPlayer");

        var obstructCollider = _obstructTrigger.AddComponent(typeof(BoxCollider)) as BoxCollider;
        obstructCollider.isTrigger = true;
        obstructCollider.size = new Vector3(chaControl.radius * 2f, chaControl.height, chaControl.radius * 2f);
        obstructCollider.center = new Vector3(0f, chaControl.height * 0.5f, 0f);

        var _rigidbody = _obstructTrigger.AddComponent(typeof(Rigidbody)) as Rigidbody;
        _rigidbody.useGravity = false;
        _rigidbody.isKinematic = true;

        chaDirector.obstruct = _obstructTrigger.AddComponent(typeof(UnitObstruct)) as UnitObstruct;
        chaDirector.obstruct.unitType = UnitDirector.types.Character;
        chaDirector.obstruct.character = chaDirector;

        _obstructTrigger.transform.parent = transform;
        _obstructTrigger.transform.localPosition = Vector3.zero;
        _obstructTrigger.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Builds the whole character. Order matters: the template and chaAnimation come first, then
    /// the bone hash, which part replacement, attach nodes, hair and weapons all look up by name.
    /// The body parts are only queued here and applied later by FixedUpdate.
    /// </summary>
    public void createCharacter()
    {
        // Colliders exist only in Play; the obstruct trigger is only added for the player.
        if (chaDirector.mode == ChaDirector.modes.Play)
        {
            createCollider();
            if (chaDirector.isPlayer)
                createObstructTrigger();
        }

        temObj = Instantiate(ClientManager.getChaTemplate(chaDirector.chaPerson, chaDirector.chaType)) as GameObject;
        temObj.transform.parent = transform;
        temObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        temObj.transform.localRotation = Quaternion.identity;

        ChaAnimation _newCharAnimation = temObj.transform.GetComponent<ChaAnimation>();
        _newCharAnimation.chaControl = chaControl;
        _newCharAnimation.chaDirector = chaDirector;
        _newCharAnimation.chaCustom = this;
        _newCharAnimation.chaEffect = chaEffect;
        _newCharAnimation.myAnimation.cullingType = AnimationCullingType.BasedOnRenderers;
        // Delivers the new ChaAnimation to getChaAnimation on this object, so chaAnimation is set
        // before the costume branch below uses it.
        transform.SendMessage("getChaAnimation", _newCharAnimation, SendMessageOptions.DontRequireReceiver);
        _newCharAnimation.createAnimation();

        PreSetupCharacter _preSetupCharacter = temObj.transform.GetComponent<PreSetupCharacter>();

        chaPartRenderer = _preSetupCharacter.partsRenderer;
        chaCombineRenderer = _preSetupCharacter.combineRenderer;

        // CostumeStage and Lobby put the part renderers on the Unlit layer; every other mode uses
        // Character.
        if (chaDirector.mode == ChaDirector.modes.CostumeStage)
        {
            for (int i = 0; i < chaPartRenderer.Length; i++)
            {
                chaPartRenderer[i].gameObject.layer = LayerMask.NameToLayer("Unlit");
            }
            chaCombineRenderer.gameObject.layer = LayerMask.NameToLayer("Unlit");

            chaAnimation.collapeAnimationForCostumeMode();
        }
        else if (chaDirector.mode == ChaDirector.modes.Lobby)
        {
            for (int i = 0; i < chaPartRenderer.Length; i++)
            {
                chaPartRenderer[i].gameObject.layer = LayerMask.NameToLayer("Unlit");
            }
            chaCombineRenderer.gameObject.layer = LayerMask.NameToLayer("Unlit");
        }
        else
        {
            for (int i = 0; i < chaPartRenderer.Length; i++)
            {
                chaPartRenderer[i].gameObject.layer = LayerMask.NameToLayer("Character");
            }
            chaCombineRenderer.gameObject.layer = LayerMask.NameToLayer("Character");
        }

        chaDirector.unitBones = _preSetupCharacter.bones;
        chaBindPoses = _preSetupCharacter.bindPoses;

        // Name-to-index map over unitBones, the lookup that replaceBones, recalBoneWeights,
        // createAttachNode and setHairStyle rely on; a duplicate bone name makes Dictionary.Add
        // throw ArgumentException.
        chaDirector.unitBonesHash = new Dictionary<string, int>();
        int _index = 0;
        foreach (Transform boneIter in chaDirector.unitBones)
        {
            chaDirector.unitBonesHash.Add(boneIter.name, _index);
            _index++;
        }

        if (chaDirector.mode == ChaDirector.modes.Play)
        {
            // The attack arrays are read in parallel by index, so the three PreSetupCharacter
            // arrays must be the same length and animation names unique, as Add throws on a
            // repeated key.
            for (int i = 0; i < _preSetupCharacter.atkAnimationName.Length; i++)
            {
                _newCharAnimation.actChainTriggerTime.Add(_preSetupCharacter.atkAnimationName[i], _preSetupCharacter.atkAnimationChainTriggerTime[i]);
                _newCharAnimation.actEfxTriggerTime.Add(_preSetupCharacter.atkAnimationName[i], _preSetupCharacter.atkAnimationEfxTriggerTime[i]);
            }

            chaDirector.nodeMotion = new GameObject("Motion Node").transform;
            chaDirector.nodeMotion.parent = transform;
            chaDirector.nodeMotion.localPosition = Vector3.zero;
            chaDirector.nodeMotion.localRotation = Quaternion.identity;

            chaDirector.nodeDamage = new GameObject("Damage Node").transform;
            chaDirector.nodeDamage.parent = transform;
            chaDirector.nodeDamage.localPosition = Vector3.zero;
            chaDirector.nodeDamage.localRotation = Quaternion.identity;

            chaDirector.nodeHead = _preSetupCharacter.nodeHead;
            chaDirector.nodeCenter = _preSetupCharacter.nodeCenter;
        }

        // Motion curves are cached once per character type in DataBase: only in Play outside the
        // lobby, only when the type has an entry, and only while that entry holds no curves.
        if ((ClientManager.stayInLobby == false) && (chaDirector.mode == ChaDirector.modes.Play) && DataBase.CheckData<DataBaseCharacter>((int)chaDirector.chaType) && (DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).motionCurves.Count == 0))
        {
            Dictionary<string, UnitMotionCurve> _curveRaw = new Dictionary<string, UnitMotionCurve>();
            for (int i = 0; i < _preSetupCharacter.animationName.Length; i++)
            {
                _curveRaw.Add(_preSetupCharacter.animationName[i], _preSetupCharacter.animationMontionCurve[i]);
            }
            DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).motionCurves = _curveRaw;
        }

        unitScale = _preSetupCharacter.unitScale;

        // Scale applies before Clear, since Clear runs on the PreSetupCharacter after its values
        // are read; the sfx and node fields used after it are also read here.
        temObj.transform.localScale = Vector3.one * unitScale;
        _preSetupCharacter.Clear();


        chaDirector.sfxAttackHits = _preSetupCharacter.sfxAttackHit;

        chaEffect.efxAura = new Effect.Aura(transform, chaDirector.nodeHead, chaDirector.nodeCenter);

        // Costume stage uses the unlit body and hair shaders, every other mode the lit ones;
        // assigning chaMaterial goes through the property, so Guest mode defers to ClientManager.
        if (chaDirector.mode == ChaDirector.modes.CostumeStage)
        {
            chaMaterial = new Material(GameManager.shaChaBody_AlphaTest_Unlit);
            hairMaterial = new Material(GameManager.shaChaHair_AlphaTest_Unlit);
        }
        else
        {
            chaMaterial = new Material(GameManager.shaChaBody_AlphaTest);
            hairMaterial = new Material(GameManager.shaChaHair_AlphaTest);
        }

        // Slot 0 queues the naked head; slot 1 queues the naked body when equipId[1] is negative,
        // otherwise the equipped body. Renderers start disabled and with the shared body material.
        for (int i = 0; i < 2; i++)
        {
            string[] _path;
            if (i == 0)
            {
                _path = ClientManager.getPathChaNaked(chaDirector.chaPerson, chaDirector.chaType, DataBaseCharacter.parts.Head);
            }
            else
            {
                if (chaDirector.equipId[1] < 0)
                {
                    _path = ClientManager.getPathChaNaked(chaDirector.chaPerson, chaDirector.chaType, DataBaseCharacter.parts.Body);
                }
                else
                {
                    _path = ClientManager.getPathChaEquip(chaDirector.equipId[1]);
                }
            }

            mrpQueue.Enqueue(_path);

            chaPartRenderer[i].material = chaMaterial; 
            rendererSetting(chaPartRenderer[i], false);
        }

        chaCombineRenderer.material = chaMaterial;
        rendererSetting(chaCombineRenderer, false);

        // The two queued paths are applied on the next physics steps; the second one starts the
        // combine and the empty queue then triggers setReady.
        mrpEnabled = true;

        if (chaDirector.equipId[2] > -1)
        {
            equipHeadgear(ClientManager.getPathChaEquip(chaDirector.equipId[2]));
        }

        // Passing true forces hair to be built even without headgear, since no hair exists yet.
        setHeadDisplay(true);

        // Procedural hair is turned off in CostumeStage and Lobby; in other modes its
        // previous-frame reference points are seeded from the current transform so the first
        // update does not see a jump.
        if ((chaDirector.mode == ChaDirector.modes.CostumeStage) || (chaDirector.mode == ChaDirector.modes.Lobby))
        {
            chaAnimation.hairProceduralDisable();
        }
        else
        {
            chaAnimation.hairRootLastPos = transform.position;
            chaAnimation.hairRootPrevF = transform.localPosition + transform.forward;
            chaAnimation.hairRootPrevR = transform.localPosition + transform.right;
            chaAnimation.hairRootPrevU = transform.localPosition + transform.up;
        }

        // Attach nodes must exist before any weapon is attached; damage controllers are added only
        // in Play outside the lobby.
        createAttachNode();
        if ((ClientManager.stayInLobby == false) && (chaDirector.mode == ChaDirector.modes.Play))
            wpnAddController();

        if (chaDirector.equipId[0] >= 0)
        {
            equipWeapon(ClientManager.getPathChaWeapon(chaDirector.equipId[0]));
        }
        else
        {
            // Without an equipped weapon the default comes from the type's hundreds digit: chaType
            // 201 gives 201 / 100 - 1 = 1.
            equipWeapon(ClientManager.getPathChaWeapon(DataBaseCharacter.defaultWeapon[((int)chaDirector.chaType / 100) - 1]));
        }

        if(chaDirector.isPlayer && (chaDirector.mode == ChaDirector.modes.Play))
            chaAnimation.efxFootStep_Create();

        GameObject _shadowObj;
        if (chaDirector.mode == ChaDirector.modes.CostumeStage)
        {
            // Costume stage uses a larger shadow placed behind and below the character; the
            // regular shadow sits just above the ground under the character.
            _shadowObj = Instantiate(Resources.Load<GameObject>("Efx/Mobile/objEfxUnit_ShadowCostume")) as GameObject;
            _shadowObj.transform.SetParent(transform);
            _shadowObj.transform.localPosition = new Vector3(0f, -0.11f, -0.8f);
            _shadowObj.transform.localRotation = Quaternion.Euler(275f, 0f, 0f);
            _shadowObj.transform.localScale = Vector3.one * 2.2f;
        }
        else
        {
            _shadowObj = Instantiate(Resources.Load<GameObject>("Efx/Mobile/objEfxUnit_Shadow")) as GameObject;
            _shadowObj.transform.SetParent(transform);
            _shadowObj.transform.localPosition = new Vector3(0f, 0.002f, 0f);
            _shadowObj.transform.localRotation = Quaternion.Euler(270f, 0f, 0f);
            _shadowObj.transform.localScale = Vector3.one * 1.6f;

            if (ClientManager.stayInLobby == false)
            {
                shadowEfxSnapGroundEnabled = true;
                shadowTransform = _shadowObj.transform;
            }
        }

        // Parks the template far above the scene until setReady moves it back to its local origin,
        // so the character is not seen while parts are still being swapped.
        chaAnimation.transform.position = new Vector3(0, 2000, 0);
    }

    /// <summary>
    /// Finishes loading once the part queue is empty: returns the template to its local origin and
    /// sets isReady, which starts the per-frame weapon display in Update.
    /// </summary>
    IEnumerator setReady()
    {
        if (chaDirector.mode == ChaDirector.modes.Play)
        {
            if (chaDirector.isPlayer)
            {
                chaAnimation.transform.localPosition = Vector3.zero;
            }
            else if (chaDirector.isMercenary)
            {
                chaAnimation.transform.localPosition = Vector3.zero;
            }
            else
            {
                chaDirector.gameObject.layer = LayerMask.NameToLayer("Player");
                chaDirector.unitControl.Move(new Vector3(0, -1f, 0));
                yield return new WaitForEndOfFrame();
                chaDirector.gameObject.layer = LayerMask.NameToLayer("Character");
                chaAnimation.transform.localPosition = Vector3.zero;
            }
            chaDirector.isReady = true;
            // Procedural hair starts only in Play and Guest, the modes that did not disable it in
            // createCharacter.
            chaAnimation.hairProceduralStart();
        }
        else if (chaDirector.mode == ChaDirector.modes.Guest)
        {
            chaAnimation.transform.localPosition = Vector3.zero;
            updateWeaponDisplayInCostumeMode();
            chaDirector.isReady = true;
            chaAnimation.hairProceduralStart();
        }
        else if (chaDirector.mode == ChaDirector.modes.Lobby)
        {
            chaAnimation.transform.localPosition = Vector3.zero;
            chaDirector.isReady = true;
        }
        else if (chaDirector.mode == ChaDirector.modes.CostumeStage)
        {
            chaAnimation.transform.localPosition = Vector3.zero;
            chaDirector.isReady = true;
        }
    }

    /// <summary>
    /// Replaces both hand weapons from one combo prefab. Old weapons are removed first with their
    /// trails cleared; each side is created only when the prefab has that hand and the current mode
    /// has a usable attach node, and all renderers start hidden until updateWeaponDisplay runs.
    /// </summary>
    public void equipWeapon(string[] weaponPath)
    {
        Debug.Log(weaponPath[0] + "   " + weaponPath[1] + "   " + weaponPath[2]);
        GameObject _temComboObj = Instantiate(DataManager.assetLoad<GameObject>(weaponPath[0], weaponPath[1], weaponPath[2]), new Vector3(0, -1000f, 0), Quaternion.identity) as GameObject;
        PreSetupWeapon _preSetupWeapon = _temComboObj.transform.GetComponent(typeof(PreSetupWeapon)) as PreSetupWeapon;

        if (wprObj != null)
        {
            chaEffect.efxWeaponTrailClear(ChaEffect.weaponTrailTypes.Right);
            Destroy(wprObj);
        }

        if (wplObj != null)
        {
            chaEffect.efxWeaponTrailClear(ChaEffect.weaponTrailTypes.Left);
            Destroy(wplObj);
        }

        // chkAttachWeapon picks carry or ready node by mode, the same choice attachWeapon will
        // make.
        if ((_preSetupWeapon.rightWeapon != null) && chkAttachWeapon(weaponAttachSides.Right) )
        {
            // The prefab is wrapped in an empty parent so attaching and destroying work on the
            // wrapper while the prefab keeps its local pose.
            wprObj = new GameObject("R_Weapon");

            GameObject _temObjRW = Instantiate(_preSetupWeapon.rightWeapon, new Vector3(0, -1000f, 0), Quaternion.identity) as GameObject;
            _temObjRW.name = "Wpn";
            _temObjRW.transform.parent = wprObj.transform;
            _temObjRW.transform.localPosition = Vector3.zero;
            _temObjRW.transform.localRotation = Quaternion.identity;

            // A weapon with a custom bullet stores its mesh and materials for customBullet;
            // otherwise the stored values are reset.
            if (_preSetupWeapon.rightBullet)
            {
                wprBulletCustom = true;
                wprBulletCustomMesh = _preSetupWeapon.rightBulletMesh;
                wprBulletCustomMaterial = _preSetupWeapon.rightBulletMaterial;
                wprBulletCustomTrailMaterial = _preSetupWeapon.rightBulletTrailMaterial;
            }
            else
            {
                wprBulletCustom = false;
                wprBulletCustomMesh = null;
                wprBulletCustomMaterial = null;
                wprBulletCustomTrailMaterial = null;
            }

            equipWeaponSetupRenderer(wprObj, ref wprRenderers, ref wprLensFlare);
            attachWeapon(wprObj.transform, weaponAttachSides.Right);

            // Trails are only set up in Play.
            if ((chaDirector.mode == ChaDirector.modes.Play) && _preSetupWeapon.rightTrailEffect)
            {
                chaEffect.efxWeaponTrailSetup(wprObj.transform, ChaEffect.weaponTrailTypes.Right, _preSetupWeapon.rightTrailMaterial);
            }


        }

        if ((_preSetupWeapon.leftWeapon != null) && chkAttachWeapon(weaponAttachSides.Left))
        {
            wplObj = new GameObject("L_Weapon");

            GameObject _temObjLW = Instantiate(_preSetupWeapon.leftWeapon, new Vector3(0, -1000f, 0), Quaternion.identity) as GameObject;
            _temObjLW.name = "Wpn";
            _temObjLW.transform.parent = wplObj.transform;
            _temObjLW.transform.localPosition = Vector3.zero;
            _temObjLW.transform.localRotation = Quaternion.identity;

            if (_preSetupWeapon.leftBullet)
            {
                wplBulletCustom = true;
                wplBulletCustomMesh = _preSetupWeapon.leftBulletMesh;
                wplBulletCustomMaterial = _preSetupWeapon.leftBulletMaterial;
                wplBulletCustomTrailMaterial = _preSetupWeapon.leftBulletTrailMaterial;
            }
            else
            {
                wplBulletCustom = false;
                wplBulletCustomMesh = null;
                wplBulletCustomMaterial = null;
                wplBulletCustomTrailMaterial = null;
            }

            equipWeaponSetupRenderer(wplObj, ref wplRenderers, ref wplLensFlare);
            attachWeapon(wplObj.transform, weaponAttachSides.Left);

            if ((chaDirector.mode == ChaDirector.modes.Play) && _preSetupWeapon.leftTrailEffect)
            {
                chaEffect.efxWeaponTrailSetup(wplObj.transform, ChaEffect.weaponTrailTypes.Left, _preSetupWeapon.leftTrailMaterial);
            }
        }


        // Only the combo container is destroyed; the hand weapons were instantiated separately
        // from its prefab references.
        Destroy(_temComboObj);
        updateWeaponDisplay();
    }

    /// <summary>
    /// Collects every renderer and lens flare under a new weapon into the given arrays, disabling
    /// each so switchRenderers controls visibility; layer and shadow settings follow the mode as
    /// for the body parts.
    /// </summary>
    void equipWeaponSetupRenderer(GameObject newWeaponObj, ref Renderer[] refWeaponRenderers, ref LensFlare[] refWeaponLensFlares)
    {
        //init renderer
        List<Renderer> _temWeaponRenderers = new List<Renderer>();
        Component[] _tempRenders = newWeaponObj.transform.GetComponentsInChildren(typeof(Renderer));

        for (int i2 = 0; i2 < _tempRenders.Length; i2++)
        {
            Renderer _renderOne = _tempRenders[i2] as Renderer;

            if (chaDirector.mode == ChaDirector.modes.CostumeStage)
            {
                _renderOne.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                _renderOne.receiveShadows = false;
            }

            _renderOne.enabled = false;
            _temWeaponRenderers.Add(_renderOne);
        }
        refWeaponRenderers = _temWeaponRenderers.ToArray();

        if (chaDirector.mode == ChaDirector.modes.CostumeStage)
        {
            // In CostumeStage each WeaponRenderer under the weapon is switched to its unlit mode.
            _tempRenders = newWeaponObj.transform.GetComponentsInChildren(typeof(WeaponRenderer));

            for (int i2 = 0; i2 < _tempRenders.Length; i2++)
            {
                (_tempRenders[i2] as WeaponRenderer).setUnlitMode();
            }

            foreach (Renderer renderOne in refWeaponRenderers)
            {
                renderOne.gameObject.layer = LayerMask.NameToLayer("Unlit");
            }
        }
        else if (chaDirector.mode == ChaDirector.modes.Lobby)
        {
            foreach (Renderer renderOne in refWeaponRenderers)
            {
                renderOne.gameObject.layer = LayerMask.NameToLayer("Unlit");
            }
        }
        else
        {
            foreach (Renderer renderOne in refWeaponRenderers)
            {
                renderOne.gameObject.layer = LayerMask.NameToLayer("Character");
            }
        }

        List<LensFlare> _temLensFlare = new List<LensFlare>();
        Component[] _tempLenes = newWeaponObj.transform.GetComponentsInChildren(typeof(LensFlare));
        for (int i2 = 0; i2 < _tempLenes.Length; i2++)
        {
            LensFlare _lensOne = _tempLenes[i2] as LensFlare;
            _lensOne.enabled = false;
            _temLensFlare.Add(_lensOne);
        }
        refWeaponLensFlares = _temLensFlare.ToArray();
    }

    /// <summary>
    /// Builds invisible damage carriers for the hands enabled in the character config: a
    /// Damage-layer object with a kinematic rigidbody and a trigger sized from config, attached to
    /// the hand node, plus a fixed box in front of the body.
    /// </summary>
    void wpnAddController()
    {
        if (DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).configCombatRWpn)
        {
            GameObject _newHand = new GameObject("R_Weapon_Controller");
            _newHand.tag = "Weapon";
            _newHand.layer = LayerMask.NameToLayer("Damage");

            wprControl = _newHand.AddComponent<ChaWeaponControl>();
            wprControl.chaDirector = chaDirector;
            wprControl.grabType = Weapon.grabTypes.RightHand;
            wprControl.applyDamage = true;

            Rigidbody _rigidbody = _newHand.AddComponent<Rigidbody>();
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = true;

            wprControl.createDamageTrigger(
                                            DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).configCombatRWpn_TriggerCenter,
                                            DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).configCombatRWpn_TriggerRadius,
                                            DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).configCombatRWpn_TriggerHeight
                                          );
            // attachWeapon destroys the node when the side has no attach point, in which case the
            // controller field refers to a destroyed object.
            attachWeapon(_newHand.transform, weaponAttachSides.Right);

            CreateWeaponFrontDamageController("R_Weapon_FrontController", wprControl);
        }

        if (DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).configCombatLWpn)
        {
            GameObject _newHand = new GameObject("L_Weapon_Controller");
            _newHand.tag = "Weapon";
            _newHand.layer = LayerMask.NameToLayer("Damage");

            wplControl = _newHand.AddComponent<ChaWeaponControl>();
            wplControl.chaDirector = chaDirector;
            wplControl.grabType = Weapon.grabTypes.LeftHand;
            wplControl.applyDamage = true;

            Rigidbody _rigidbody = _newHand.AddComponent<Rigidbody>();
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = true;

            wplControl.createDamageTrigger(
                                            DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).configCombatLWpn_TriggerCenter,
                                            DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).configCombatLWpn_TriggerRadius,
                                            DataBase.AccessData<DataBaseCharacter>((int)chaDirector.chaType).configCombatLWpn_TriggerHeight
                                          );
            attachWeapon(_newHand.transform, weaponAttachSides.Left);

            CreateWeaponFrontDamageController("L_Weapon_FrontController", wplControl);
        }
    }

    /// <summary>
    /// Adds a 0.6 x 1 x 0.6 trigger box parented to the character root, centred 0.5 up and 0.6
    /// forward; its SkillChildTrigger points at the hand controller's transform.
    /// </summary>
    void CreateWeaponFrontDamageController(string nodeName, ChaWeaponControl wpnController)
    {
        GameObject _newHand = new GameObject(nodeName);
        _newHand.tag = "Weapon";
        _newHand.layer = LayerMask.NameToLayer("Damage");
        _newHand.transform.parent = transform;
        _newHand.transform.localPosition = new Vector3(0f, 0.5f, 0.6f);
        _newHand.transform.localRotation = Quaternion.identity;

        Rigidbody _rigidbody = _newHand.AddComponent<Rigidbody>();
        _rigidbody.useGravity = false;
        _rigidbody.isKinematic = true;
        BoxCollider _boxC = _newHand.AddComponent<BoxCollider>();
        _boxC.isTrigger = true;
        _boxC.center = new Vector3(0f, 0f, 0f);
        _boxC.size = new Vector3(0.6f, 1f, 0.6f);

        SkillChildTrigger _childTrigger = _newHand.AddComponent<SkillChildTrigger>();
        _childTrigger.SkillBulletTran = wpnController.transform;
    }

    /// <summary>
    /// Hangs the carry attach prefab on the B_Spine2 bone and looks up the four attach points; the
    /// ready points are skeleton bones reached through unitBonesHash, so these names must exist in
    /// the hash.
    /// </summary>
    public void createAttachNode()
    {
        GameObject _temAttachObj = Instantiate(ClientManager.getPathChaWeaponAttach(chaDirector.chaPerson, chaDirector.chaType), Vector3.zero, Quaternion.identity) as GameObject;
        _temAttachObj.transform.parent = chaDirector.unitBones[chaDirector.unitBonesHash["B_Spine2"]];
        _temAttachObj.transform.localPosition = Vector3.zero;
        _temAttachObj.transform.localRotation = Quaternion.identity;

        wpnCarryAttachRNode = _temAttachObj.transform.Find("W_R_Attach");
        wpnCarryAttachR = (wpnCarryAttachRNode != null);

        wpnCarryAttachLNode = _temAttachObj.transform.Find("W_L_Attach");
        wpnCarryAttachL = (wpnCarryAttachLNode != null);

        wpnReadyAttachRNode = chaDirector.unitBones[chaDirector.unitBonesHash["B_R_Weapon"]];
        wpnReadyAttachR = (wpnReadyAttachRNode != null);

        wpnReadyAttachLNode = chaDirector.unitBones[chaDirector.unitBonesHash["B_L_Weapon"]];
        wpnReadyAttachL = (wpnReadyAttachLNode != null);
    }

    /// <summary>
    /// In the lobby, Play and Guest characters carry weapons on their back nodes; every other case
    /// uses the hand bones.
    /// </summary>
    bool chkAttachWeapon(weaponAttachSides attachSide)
    {
        if (ClientManager.stayInLobby && ((chaDirector.mode == ChaDirector.modes.Play) || (chaDirector.mode == ChaDirector.modes.Guest)))
        {
            return (attachSide == weaponAttachSides.Right) ? wpnCarryAttachR : wpnCarryAttachL;
        }
        else
        {
            return (attachSide == weaponAttachSides.Right) ? wpnReadyAttachR : wpnReadyAttachL;
        }
    }

    /// <summary>
    /// Same mode rule as chkAttachWeapon, so a weapon passes the check and lands on the node it was
    /// checked against.
    /// </summary>
    public void attachWeapon(Transform weaponNode, weaponAttachSides attachSide)
    {
        if (ClientManager.stayInLobby && ((chaDirector.mode == ChaDirector.modes.Play) || (chaDirector.mode == ChaDirector.modes.Guest)))
        {
            attachWeaponToCarry(weaponNode, attachSide);
        }
        else
        {
            attachWeaponToReady(weaponNode, attachSide);
        }
    }

    /// <summary>
    /// Parents the node to the carry point with zero offset and rotation, or destroys it when that
    /// side has none.
    /// </summary>
    public void attachWeaponToCarry(Transform weaponNode, weaponAttachSides attachSide)
    {
        if (attachSide == weaponAttachSides.Right)
        {
            if (wpnCarryAttachR)
            {
                weaponNode.parent = wpnCarryAttachRNode;
                weaponNode.localPosition = Vector3.zero;
                weaponNode.localRotation = Quaternion.identity;
            }
            else
            {
                Destroy(weaponNode.gameObject);
            }
        }
        else
        {
            if (wpnCarryAttachL)
            {
                weaponNode.parent = wpnCarryAttachLNode;
                weaponNode.localPosition = Vector3.zero;
                weaponNode.localRotation = Quaternion.identity;
            }
            else
            {
                Destroy(weaponNode.gameObject);
            }
        }
    }

    /// <summary>
    /// Same as attachWeaponToCarry but for the hand bones.
    /// </summary>
    public void attachWeaponToReady(Transform weaponNode, weaponAttachSides attachSide)
    {
        if (attachSide == weaponAttachSides.Right)
        {
            if (wpnReadyAttachR)
            {
                weaponNode.parent = wpnReadyAttachRNode;
                weaponNode.localPosition = Vector3.zero;
                weaponNode.localRotation = Quaternion.identity;
            }
            else
            {
                Destroy(weaponNode.gameObject);
            }
        }
        else
        {
            if (wpnReadyAttachL)
            {
                weaponNode.parent = wpnReadyAttachLNode;
                weaponNode.localPosition = Vector3.zero;
                weaponNode.localRotation = Quaternion.identity;
            }
            else
            {
                Destroy(weaponNode.gameObject);
            }
        }
    }

    /// <summary>
    /// Moves existing weapon wrappers to the back nodes without rebuilding them; a side missing its
    /// node loses its weapon through Destroy.
    /// </summary>
    public void attachWeaponSwapToCarry()
    {
        if (wprObj != null)
        {
            attachWeaponToCarry(wprObj.transform, weaponAttachSides.Right);
        }
        if (wplObj != null)
        {
            attachWeaponToCarry(wplObj.transform, weaponAttachSides.Left);
        }
    }

    public void attachWeaponSwapToReady()
    {
        if (wprObj != null)
        {
            attachWeaponToReady(wprObj.transform, weaponAttachSides.Right);
        }
        if (wplObj != null)
        {
            attachWeaponToReady(wplObj.transform, weaponAttachSides.Left);
        }
    }

    /// <summary>
    /// Removes both hand weapons with their trails and custom bullet data; slotId is not read.
    /// </summary>
    public void stripWeapon(int slotId)
    {
        if (wprObj != null)
        {
            chaEffect.efxWeaponTrailClear(ChaEffect.weaponTrailTypes.Right);

            // Emptied so switchRenderers finds nothing to toggle for this side.
            wprRenderers = new Renderer[0];

            if (wprBulletCustom)
            {
                wprBulletCustom = false;
                wprBulletCustomMesh = null;
                wprBulletCustomMaterial = null;
                wprBulletCustomTrailMaterial = null;
            }

            Destroy(wprObj);
        }

        if (wplObj != null)
        {
            chaEffect.efxWeaponTrailClear(ChaEffect.weaponTrailTypes.Left);

            wplRenderers = new Renderer[0];

            if (wplBulletCustom)
            {
                wplBulletCustom = false;
                wplBulletCustomMesh = null;
                wplBulletCustomMaterial = null;
                wplBulletCustomTrailMaterial = null;
            }

            Destroy(wplObj);
        }

        updateWeaponDisplay();
    }

    /// <summary>
    /// In the lobby both weapons are shown; otherwise each hand shows only while chaAnimation's
    /// clip trigger for that hand is on.
    /// </summary>
    public void updateWeaponDisplay()
    {
        if (ClientManager.stayInLobby)
        {
            if (wprObj != null)
            {
                switchRenderers(wprRenderers, wprLensFlare, true);
            }
            if (wplObj != null)
            {
                switchRenderers(wplRenderers, wplLensFlare, true);
            }
        }
        else
        {
            if (wprObj != null)
            {
                switchRenderers(wprRenderers, wprLensFlare, chaAnimation.getClipRWeaponRenderTrigger());
            }
            if (wplObj != null)
            {
                switchRenderers(wplRenderers, wplLensFlare, chaAnimation.getClipLWeaponRenderTrigger());
            }
        }
    }

    public void updateWeaponDisplayInCostumeMode()
    {
        if (wprObj != null)
        {
            switchRenderers(wprRenderers, wprLensFlare, true);
        }
        if (wplObj != null)
        {
            switchRenderers(wplRenderers, wplLensFlare, true);
        }
    }

    /// <summary>
    /// Writes enabled only where it differs, so calling this every frame does not set the renderer
    /// property needlessly.
    /// </summary>
    public void switchRenderers(Renderer[] renders, LensFlare[] lens, bool enabled)
    {
        for (int i = 0; i < renders.Length; i++)
        {
            if (renders[i].enabled != enabled)
                renders[i].enabled = enabled;
        }
        for (int j = 0; j < lens.Length; j++)
        {
            if (lens[j].enabled != enabled)
                lens[j].enabled = enabled;
        }
    }

    /// <summary>
    /// Restyles a fired bullet from the hand that fired it: each bullet renderer with a MeshFilter
    /// gets the custom mesh and the _WeaponTex and _EfxTex textures, and every trail gets the
    /// custom trail material. Renderer.material gives each bullet its own material instance, so the
    /// textures do not leak onto other bullets.
    /// </summary>
    public void customBullet(ChaWeaponBullet bullet)
    {
        if (bullet.bulletGrabType == Weapon.grabTypes.RightHand)
        {
            if (wprBulletCustom)
            {
                for (int l = 0; l < bullet.bulletMeshRenderers.Length; l++)
                {
                    if (bullet.bulletMeshRenderers[l].transform.GetComponent<MeshFilter>())
                    {
                        bullet.bulletMeshRenderers[l].transform.GetComponent<MeshFilter>().mesh = wprBulletCustomMesh;
                        bullet.bulletMeshRenderers[l].material.SetTexture("_WeaponTex", wprBulletCustomMaterial.GetTexture("_WeaponTex") as Texture2D);
                        bullet.bulletMeshRenderers[l].material.SetTexture("_EfxTex", wprBulletCustomMaterial.GetTexture("_EfxTex") as Texture2D);
                    }
                }
                for (int l = 0; l < bullet.bulletTrailRenderers.Length; l++)
                {
                    bullet.bulletTrailRenderers[l].material = wprBulletCustomTrailMaterial;
                }
            }
        }
        else
        {
            if (wplBulletCustom)
            {
                for (int l = 0; l < bullet.bulletMeshRenderers.Length; l++)
                {
                    if (bullet.bulletMeshRenderers[l].transform.GetComponent<MeshFilter>())
                    {
                        bullet.bulletMeshRenderers[l].transform.GetComponent<MeshFilter>().mesh = wplBulletCustomMesh;
                        bullet.bulletMeshRenderers[l].material.SetTexture("_WeaponTex", wplBulletCustomMaterial.GetTexture("_WeaponTex") as Texture2D);
                        bullet.bulletMeshRenderers[l].material.SetTexture("_EfxTex", wplBulletCustomMaterial.GetTexture("_EfxTex") as Texture2D);
                    }
                }
                for (int l = 0; l < bullet.bulletTrailRenderers.Length; l++)
                {
                    bullet.bulletTrailRenderers[l].material = wplBulletCustomTrailMaterial;
                }
            }
        }
    }

    /// <summary>
    /// Replaces the headgear: the old one is destroyed and its arrays cleared, the new prefab is
    /// instantiated with renderers disabled, parented to B_Head, and its socket rules loaded before
    /// setHeadDisplay decides visibility and hair.
    /// </summary>
    void equipHeadgear(string[] path)
    {
        if (headObj != null)
        {
            Destroy(headObj);

            headRenderers = new Renderer[0];
            headLensFlare = new LensFlare[0];
            headSocketData = null;
        }

        headObj = Instantiate(DataManager.assetLoad<GameObject>(path[0],path[1],path[2]), new Vector3(0, -1000f, 0), Quaternion.identity) as GameObject;

        //init renderer
        List<Renderer> _headRenderers = new List<Renderer>();
        Component[] _tempRenders = headObj.transform.GetComponentsInChildren(typeof(Renderer));
        for (int i2 = 0; i2 < _tempRenders.Length; i2++)
        {
            Renderer _renderOne = _tempRenders[i2] as Renderer;

            if (chaDirector.mode == ChaDirector.modes.CostumeStage)
            {
                _renderOne.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                _renderOne.receiveShadows = false;
            }

            _renderOne.enabled = false;
            _headRenderers.Add(_renderOne);
        }
        headRenderers = _headRenderers.ToArray();

        if (chaDirector.mode == ChaDirector.modes.CostumeStage)
        {
            _tempRenders = headObj.transform.GetComponentsInChildren(typeof(HeadgearRenderer));

            for (int i2 = 0; i2 < _tempRenders.Length; i2++)
            {
                (_tempRenders[i2] as HeadgearRenderer).setUnlitMode();
            }

            foreach (Renderer renderOne in headRenderers)
            {
                renderOne.gameObject.layer = LayerMask.NameToLayer("Unlit");
            }

            // In the costume stage, billboards face the lobby avatar camera when one exists,
            // because that view does not use the main camera.
            if ((UILobby.main != null) && (UILobby.main.avpCamera != null))
            {
                _tempRenders = headObj.transform.GetComponentsInChildren(typeof(EffectBillboard));
                for (int i2 = 0; i2 < _tempRenders.Length; i2++)
                {
                    (_tempRenders[i2] as EffectBillboard).setCustomCamera(UILobby.main.avpCamera);
                }

                _tempRenders = headObj.transform.GetComponentsInChildren(typeof(EffectBillboardLateUpdate));
                for (int i2 = 0; i2 < _tempRenders.Length; i2++)
                {
                    (_tempRenders[i2] as EffectBillboardLateUpdate).setCustomCamera(UILobby.main.avpCamera);
                }
            }
        }
        else if (chaDirector.mode == ChaDirector.modes.Lobby)
        {
            foreach (Renderer renderOne in headRenderers)
            {
                renderOne.gameObject.layer = LayerMask.NameToLayer("Unlit");
            }
        }
        else
        {
            foreach (Renderer renderOne in headRenderers)
            {
                renderOne.gameObject.layer = LayerMask.NameToLayer("Character");
            }
        }

        List<LensFlare> _headLensFlare = new List<LensFlare>();
        Component[] _tempLenes = headObj.transform.GetComponentsInChildren(typeof(LensFlare));
        for (int i2 = 0; i2 < _tempLenes.Length; i2++)
        {
            LensFlare _lensOne = _tempLenes[i2] as LensFlare;
            _lensOne.enabled = false;
            _headLensFlare.Add(_lensOne);
        }
        headLensFlare = _headLensFlare.ToArray();

        headObj.transform.parent = chaDirector.getUnitBone("B_Head");
        headObj.transform.localPosition = Vector3.zero;
        headObj.transform.localRotation = Quaternion.identity;
        headObj.transform.localScale = Vector3.one;

        // Socket asset names end in equipId[3] padded to six digits, so id 42 gives
        // dbSocket_Head000042.
        dbSocket _dbSocket = Resources.Load("LocalData/Socket/HeadGear/dbSocket_Head" + string.Format("{0:000000}", chaDirector.equipId[3])) as dbSocket;

        if (_dbSocket != null)
        {
            headSocketData = _dbSocket.find_Person(chaDirector.chaPerson);
        }
        setHeadDisplay(false);
    }

    /// <summary>
    /// Removes the headgear; setHeadDisplay then restores hair without a headgear override.
    /// </summary>
    void stripHeadgear()
    {
        if (headObj != null)
        {
            Destroy(headObj);

            headRenderers = new Renderer[0];
            headLensFlare = new LensFlare[0];
            headSocketData = null;
        }
        setHeadDisplay(false);
    }

    /// <summary>
    /// Shows or hides headgear from equipId[2] and syncs the hair to it. With socket data the hair
    /// style may be replaced and the headgear moved onto the socket bone the rules return, or
    /// B_Head when that name is empty; without it the headgear sits on B_Head at zero offset.
    /// </summary>
    public void setHeadDisplay(bool hairStyleChanged)
    {
        if (chaDirector.equipId[2] > -1)
        {
            if (headSocketData != null)
            {
                setHairStyleByHeadgear(headSocketData.checkReplaceHair(chaDirector.chaPerson, chaDirector.hairStyle), hairStyleChanged);
                string _socketStr = headSocketData.adjHeadGearObj(ref headObj, chaDirector.hairStyle);
                headObj.transform.parent = chaDirector.getUnitBone((_socketStr == string.Empty) ? "B_Head" : _socketStr);
            }
            else
            {
                setHairStyleByHeadgear(-1, hairStyleChanged);
                headObj.transform.parent = chaDirector.getUnitBone("B_Head");
                headObj.transform.localPosition = Vector3.zero;
                headObj.transform.localRotation = Quaternion.identity;
                headObj.transform.localScale = Vector3.one;
            }

            if (headObj != null)
            {
                foreach (Renderer renderOne in headRenderers)
                {
                    renderOne.enabled = true;
                }
                foreach (LensFlare lensOne in headLensFlare)
                {
                    lensOne.enabled = true;
                }
            }
        }
        else
        {
            if (headObj != null)
            {
                foreach (Renderer renderOne in headRenderers)
                {
                    renderOne.enabled = false;
                }
                foreach (LensFlare lensOne in headLensFlare)
                {
                    lensOne.enabled = false;
                }
            }
            setHairStyleByHeadgear(-1, hairStyleChanged);
        }
    }

    /// <summary>
    /// Decides between rebuilding the hair and only remasking it; -1 means no headgear override. A
    /// new, different override rebuilds; the same override remasks; dropping an override rebuilds
    /// with the base style; with no override before or after, it rebuilds only when no hair exists
    /// yet or hairStyleChanged is true.
    /// </summary>
    public void setHairStyleByHeadgear(int newHairStyleByHeadgear, bool hairStyleChanged)
    {
        if (newHairStyleByHeadgear != -1)
        {
            if (chaDirector.hairStyleByHeadgear != -1)
            {
                if (newHairStyleByHeadgear != chaDirector.hairStyleByHeadgear)
                {
                    chaDirector.hairStyleByHeadgear = newHairStyleByHeadgear;
                    setHairStyle();
                }
                else
                {
                    setHairMasking();
                }
            }
            else
            {
                chaDirector.hairStyleByHeadgear = newHairStyleByHeadgear;
                setHairStyle();
            }
        }
        else
        {
            if (chaDirector.hairStyleByHeadgear != -1)
            {
                chaDirector.hairStyleByHeadgear = -1;
                setHairStyle();
            }
            else
            {
                if ((hairObj == null) || hairStyleChanged)
                {
                    setHairStyle();
                }
                else
                {
                    setHairMasking();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the hair from the prefab of the effective style, the headgear override when set or
    /// else the base style, parented to the head bone with a fixed Euler(270, 90, 0) rotation, then
    /// applies material, mask, colour and mode settings.
    /// </summary>
    public void setHairStyle()
    {
        if (hairObj != null)
        {
            Destroy(hairObj);
        }

        hairObj = Instantiate(ClientManager.getChaHair(chaDirector.chaPerson, (chaDirector.hairStyleByHeadgear != -1) ? chaDirector.hairStyleByHeadgear : chaDirector.hairStyle), Vector3.zero, Quaternion.identity) as GameObject;
        hairRootBone = chaDirector.unitBones[chaDirector.unitBonesHash["B_Head"]];

        hairObjRoot = hairObj.transform;
        hairObjRoot_Available = true;

        hairObj.transform.parent = hairRootBone;
        hairObj.transform.localPosition = Vector3.zero;
        hairObj.transform.localRotation = Quaternion.Euler(270f, 90f, 0f);
        hairObj.transform.localScale = Vector3.one;

        PreSetupHair _preSetupHair = hairObj.transform.GetComponent(typeof(PreSetupHair)) as PreSetupHair;
        hairRenderer = _preSetupHair.hairRenderer;
        hairRenderer.material = hairMaterial;
        hairControls = _preSetupHair.hairControl;
        transform.SendMessage("", "", SendMessageOptions.DontRequireReceiver);

        // Hands the hair prefab's Animation to ChaAnimation for its hair handling.
        chaDirector.chaAnimation.hairAnimation = hairObj.GetComponent(typeof(Animation)) as Animation;

        setHairMasking();
        setHairColor();

        // Guest mode keeps the hair prefab's own layer and shadow settings.
        if (chaDirector.mode == ChaDirector.modes.Play)
        {
            hairRenderer.gameObject.layer = LayerMask.NameToLayer("Character");
            hairRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            hairRenderer.receiveShadows = true;
        }
        else if (chaDirector.mode == ChaDirector.modes.CostumeStage)
        {
            hairRenderer.gameObject.layer = LayerMask.NameToLayer("Unlit");
            hairRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            hairRenderer.receiveShadows = false;
        }
        else if (chaDirector.mode == ChaDirector.modes.Lobby)
        {
            hairRenderer.gameObject.layer = LayerMask.NameToLayer("Unlit");
            hairRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            hairRenderer.receiveShadows = true;
        }

        hairRenderer.quality = SkinQuality.Auto;
        hairRenderer.updateWhenOffscreen = false;
        hairRenderer.localBounds = new Bounds(Vector3.zero, Vector3.one * 2f);
    }

    /// <summary>
    /// Loads colour and mask textures for the effective style; Renderer.material makes these apply
    /// to this hair's own material instance.
    /// </summary>
    public void setHairColor()
    {
        hairRenderer.material.SetTexture(GameManager.shaPropId_HairTex, ClientManager.getChaHairTexture(chaDirector.chaPerson, (chaDirector.hairStyleByHeadgear != -1) ? chaDirector.hairStyleByHeadgear : chaDirector.hairStyle));
        hairRenderer.material.SetTexture(GameManager.shaPropId_MaskTex, ClientManager.getChaHairTextureMask(chaDirector.chaPerson, (chaDirector.hairStyleByHeadgear != -1) ? chaDirector.hairStyleByHeadgear : chaDirector.hairStyle));
    }

    /// <summary>
    /// With headgear and socket rules, writes the r, g and b mask flags as 1 or 0 into the mask
    /// vector; otherwise the vector is all zero.
    /// </summary>
    void setHairMasking()
    {
        if ((chaDirector.equipId[2] > -1) && (headSocketData != null))
        {
            dbSocketElement.rgbMask _curMask = headSocketData.getHairMaking(chaDirector.chaPerson, chaDirector.hairStyle);
            hairRenderer.material.SetVector(GameManager.shaPropId_MskTog, new Vector4((_curMask.r) ? 1f : 0f, (_curMask.g) ? 1f : 0f, (_curMask.b) ? 1f : 0f, 0));
        }
        else
        {
            hairRenderer.material.SetVector(GameManager.shaPropId_MskTog, Vector4.zero);
        }
    }

    /// <summary>
    /// Receiver for the SendMessage in createCharacter; the only place chaAnimation is assigned.
    /// </summary>
    private void getChaAnimation(ChaAnimation newChaAnimation)
    {
        chaAnimation = newChaAnimation;
    }
}
