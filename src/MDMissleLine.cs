/// <summary>
/// A beam that recomputes itself every frame. It raycasts up to 50 units along the object's facing
/// against one fixed layer mask and ends at the first hit or at full length. It then lays the line
/// renderer and the start and end particles along that span, and deals damage across it through the
/// shared damage object. Its own Update only calls UpdateLine.
/// </summary>
public class MDMissleLine : MDMissle {

    public UnityEngine.LineRenderer lineRender;
    public UnityEngine.ParticleSystem particleStart = null;
    public UnityEngine.ParticleSystem particleEnd = null;

    public MDFX.FX_TYPE triggerFXStart;
    public MDFX.FX_TYPE triggerFXEnd;

    private UnityEngine.Vector3 _vetDir;
    private UnityEngine.Vector3 _vecEndPos;
    private UnityEngine.RaycastHit _hit;
    private UnityEngine.Vector3 _vecStartPos;
    private float maxLength = 50f;

    private void Start() {

    }

    // Update is called once per frame
    private void Update() {
        UpdateLine();
    }

    private void UpdateLine() {
        int wallLayer = 32768;

        _vetDir = transform.TransformDirection(MDHelper.g_vecDirBase);
        _vetDir.Normalize();

        // The beam is cut at the first hit on the masked layer; otherwise it runs the full 50
        // units.
        if (UnityEngine.Physics.Raycast(transform.position, _vetDir, out _hit, maxLength, wallLayer)) {
            _vecEndPos = _hit.point;
        } else {
            _vecEndPos = transform.position + _vetDir * maxLength;
        }

        _vecStartPos = transform.position;
        _vecStartPos.z = -11f;
        _vecEndPos.z = -11f;


        _vetDir.z = 0f;
        _damageObject.posStart = _vecStartPos;
        _damageObject.posEnd = _vecEndPos;

        // The drawn line is pulled 0.5 unit inward at each end along the direction with z removed.
        lineRender.SetPosition(0, _vecStartPos + _vetDir * 0.5f);
        lineRender.SetPosition(1, _vecEndPos - _vetDir * 0.5f);

        _vecStartPos = lineRender.gameObject.transform.position;
        _vecStartPos.z = -11f;
        lineRender.gameObject.transform.position = _vecStartPos;

        _vecStartPos = transform.position;
        _vecStartPos.z = -1f;
        particleStart.transform.position = _vecStartPos;

        _vecEndPos.z = -10f;
        particleEnd.transform.position = _vecEndPos;
        particleEnd.transform.rotation = UnityEngine.Quaternion.identity;

        // Damage is applied every frame, using the span flattened to z = 0.
        _vecStartPos = transform.position;
        _vecStartPos.z = 0f;
        _vecEndPos.z = 0f;
        _damageObject.posStart = _vecStartPos;
        _damageObject.posEnd = _vecEndPos;
        _damageObject.DoDamage();
    }
}
