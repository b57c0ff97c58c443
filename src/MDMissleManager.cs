/// <summary>
/// Keeps per-name pools of missles. CreateMissle reuses a pooled instance or instantiates and
/// subscribes a new one, then positions, aims and configures it from the skill before calling
/// PrepareMissle. Active missles are tracked in lstMissle. When a missle raises DeadEvent or its
/// owning actor is removed, DestoryMissle deactivates it and returns it to its pool. ClearMissle
/// destroys every active and pooled instance.
/// </summary>
public class MDMissleManager : UnityEngine.MonoBehaviour {

    public UnityEngine.GameObject[] misslePrefabs;
    private System.Collections.Generic.List<MDMissle> lstMissle = new System.Collections.Generic.List<MDMissle>();
    private System.Collections.Hashtable missleHash = new System.Collections.Hashtable();

    // Use this for initialization
    private void Start() {
    }

    // Update is called once per frame
    private void Update() {
    }

    /// <summary>
    /// Creates and stores an empty list on the first lookup, so callers never receive null.
    /// </summary>
    System.Collections.Generic.List<MDMissle> GetMissleList(string missleName) {
        System.Collections.Generic.List<MDMissle> rs = null;
        if (missleHash.ContainsKey(missleName)) {
            rs = (System.Collections.Generic.List<MDMissle>)missleHash[missleName];
        } else {
            rs = new System.Collections.Generic.List<MDMissle>();
            missleHash.Add(missleName, rs);
        }
        return rs;
    }
    public MDMissle CreateMissle(UnityEngine.GameObject prefab, UnityEngine.Vector3 position, UnityEngine.Vector3 posEnd, float damagePower, float speed, FACTION faction, MDSkill parentSkill) {
        MDMissle rs = null;
        string missleName = prefab.GetComponent<MDMissle>().name;
        System.Collections.Generic.List<MDMissle> lstPool = GetMissleList(missleName);
        // Takes the most recently pooled instance, resets it, and re-enables the component that
        // DestroyMissle disabled.
        if (lstPool.Count > 0) {
            rs = lstPool[lstPool.Count - 1];
            lstPool.RemoveAt(lstPool.Count - 1);
            rs.ResetMissle();
            rs.gameObject.SetActive(true);
            rs.enabled = true;
        } else {
            UnityEngine.GameObject clone = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
            rs = clone.GetComponent<MDMissle>();
            // Subscribes only when an instance is created; pooled instances keep their earlier
            // subscription.
            rs.DeadEvent += new MDMissle.DeadDelegate(OnMissleDestory);
            rs.ResetMissle();
        }

        // Turns the local -x axis toward posEnd, matching the facing convention MDMissle uses.
        UnityEngine.Vector3 dirBase = new UnityEngine.Vector3(-1f, 0f, 0f);
        UnityEngine.Vector3 dir = posEnd - position;
        dir.Normalize();
        UnityEngine.Quaternion a = UnityEngine.Quaternion.FromToRotation(dirBase, dir);

        rs.transform.parent = transform;
        rs.transform.position = position;
        rs.transform.rotation = a;
        rs.posEnd = posEnd;
        // A speed of 0 keeps the prefab's configured speed.
        if (speed != 0) {
            rs.speed = speed;
        }
        rs.SetFaction(faction);
        rs.parentSkill = parentSkill;
        rs.SetDamageObject(parentSkill.damageObject);
        rs.parentActor = parentSkill.attachActor;
        rs.gameObject.SetActive(true);

        if (parentSkill.attachActor.isPreviewMode()) {
            MDActorWallControl wallControl = rs.GetComponent<MDActorWallControl>();
            if (wallControl != null) {
                wallControl.enabled = false;
            }

        }
        lstMissle.Add(rs);
        // PrepareMissle runs last because it reads the position, posEnd and speed set above.
        rs.PrepareMissle();

        return rs;
    }

    public void OnMissleDestory(MDMissle missle) {
        DestoryMissle(missle);
    }

    public void DestoryMissle(MDMissle missle) {

        // Only tracked missles are pooled. The break right after Remove ends the foreach before
        // the modified list is enumerated again.
        foreach (MDMissle i in lstMissle) {
            if (i == missle) {
                lstMissle.Remove(missle);
                missle.parentSkill = null;
                missle.parentActor = null;
                missle.gameObject.SetActive(false);
                AddMissleToHash(missle);
                break;
            }
        }
    }

    public void AddMissleToHash(MDMissle missle) {
        // The pool key here is missleName.
        System.Collections.Generic.List<MDMissle> lstMissle = GetMissleList(missle.missleName);
        lstMissle.Add(missle);
    }

    public void ClearMissle() {
        for (int i = lstMissle.Count - 1; i >= 0; i--) {
            MDMissle missle = lstMissle[i];
            UnityEngine.Object.Destroy(missle.gameObject);
        }
        lstMissle.Clear();

        foreach (System.Collections.DictionaryEntry item in missleHash) {
            System.Collections.Generic.List<MDMissle> lstPool = (System.Collections.Generic.List<MDMissle>)item.Value;
            for (int i = lstPool.Count - 1; i >= 0; i--) {
                MDMissle missle = lstPool[i];
                UnityEngine.Object.Destroy(missle.gameObject);
            }
        }
        missleHash.Clear();
    }
    public void RemoveActorMissle(MDActor actor) {
        // Iterates backward because DestoryMissle removes entries. Every missle is told about the
        // actor first; those the actor owns are pooled directly, without DeadEvent or final
        // damage.
        for (int i = lstMissle.Count - 1; i >= 0; i--) {
            MDMissle missle = lstMissle[i];
            missle.OnActorDestory(actor);
            if (missle.parentActor == actor) {
                DestoryMissle(missle);
            }
        }
    }

}
