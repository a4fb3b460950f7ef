/*
 * Drives an obstacle's local transform with one motion chosen in the inspector. Move and Rotate
 * loop from the moment the object is enabled, while the OnTrigger types start once, after the
 * local player enters the object's trigger collider. Coroutines schedule LeanTween tweens, and
 * every offset is measured from the local position and rotation captured in Awake. OnDisable puts
 * back that captured state, the rotation angle, the trigger collider and the rigidbody flags, so a
 * pooled object starts again from its inspector values on its next enable.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;

public class VELTEREL_TransformManipulator : MonoBehaviour {
	public enum ManipulationType { Static, Move, Rotate, OnTriggerMove, OnTriggerRotate, OnTriggerFreeFall }
	public ManipulationType _type;
	public enum OnAxis { X, Y, Z, NX, NY, NZ }
	[HideInInspector]
	public OnAxis _axis;
	public enum MoveType { Sin, SuddenInSlowBack, Step, Once }
	[HideInInspector]
	public MoveType _moveType;
	public enum RotateType { Normal, HalfAndBack, Step, Once }
	[HideInInspector]
	public RotateType _rotType;
	/// <summary>
	/// The numeric value divides _speedTimeFactor in GetTimeFromSpeedVal, so larger values give
	/// shorter tweens.
	/// </summary>
	public enum Speed { Low = 1, Medium = 2, Fast = 4 }
	[HideInInspector]
	public Speed _speed;
	/// <summary>
	/// Values are move distances in local units; for Custom the number is ignored and
	/// _customMoveAmount is used instead.
	/// </summary>
	public enum MoveAmount { Small = 7, Medium = 12, Large = 17, Custom = 18 }
	[HideInInspector]
	public MoveAmount _moveAmt;
	[HideInInspector]
	public float _rotAngle;
	[HideInInspector]
	public float _startDelay;
	[HideInInspector]
	public float _stepTime;
	[HideInInspector]
	public float _stepWait;
	[HideInInspector]
	public int _moveStepCount;
	[HideInInspector]
	public LeanTweenType _onTriggerEaseType = LeanTweenType.linear;
	[HideInInspector]
	public float _customMoveAmount;
	[HideInInspector]
	public int _onTriggerChance;
    Vector3 _defPos;
    Quaternion _defRot;
    Vector3 _currPos;
    /// <summary>
    /// The ease for the outward half of a move or for a step; the move types use it for their
    /// tweens.
    /// </summary>
    LeanTweenType _easeTypeFirstHalf;
    LeanTweenType _easeTypeSecondHalf;
    float zOffsetFromPlayer;
    Collider _TriggerCollider;
    bool _isTriggered;
    Rigidbody rb;
    bool defRbGravityVal;
    bool defRbIsKinematicVal;
    float _speedTimeFactor = 3f;
    /// <summary>
    /// Divides the move amount to get the distance of one step in MoveStep.
    /// </summary>
    float _moveAmtFactor = 4f;
    /// <summary>
    /// Also the upper bound of the random delay before a trigger motion starts.
    /// </summary>
    float halfBackRotateWait = 0.2f;
    float _defRotAngle;
    private void Awake() {
        _defPos = transform.localPosition;
        _defRot = transform.localRotation;
        _defRotAngle = _rotAngle;
        // If several trigger BoxColliders exist, the last one found is kept; BoxColliders that are
        // not triggers are ignored.
        foreach (BoxCollider col in GetComponents<BoxCollider>()) {
            if (col.isTrigger) {
                _TriggerCollider = col;
            }
        }
        rb = GetComponent<Rigidbody>();
        if (rb != null) {
            defRbGravityVal = rb.useGravity;
            defRbIsKinematicVal = rb.isKinematic;
        }
    }
    private void OnEnable() {
        StartMovementBasedOnType();
    }
    private void OnDisable() {
        // The rigidbody is made kinematic while the transform is put back, and only afterwards
        // gets its captured gravity and kinematic flags, which also undoes the gravity that a free
        // fall switched on.
        if (rb != null)
            rb.isKinematic = true;
        transform.localPosition = _defPos;
        transform.localRotation = _defRot;
        // HalfAndBack flips the angle's sign each half-turn; a reused object starts as set.
        _rotAngle = _defRotAngle;
        if (_TriggerCollider != null)
            _TriggerCollider.enabled = true;
        _isTriggered = false;
        if (rb != null) {
            rb.useGravity = defRbGravityVal;
            rb.isKinematic = defRbIsKinematicVal;
        }
    }
    private void OnTriggerEnter(Collider col) {
        if (_TriggerCollider != null && col.attachedRigidbody != null && col.attachedRigidbody.gameObject.Equals(GameManager.Instance.LocalPlayer)) {
            // The trigger collider is turned off on the first player contact whatever the chance
            // roll gives, so each enable offers the player one roll.
            _TriggerCollider.enabled = false;
            if (_type == ManipulationType.OnTriggerMove && VELTEREL_Utilities.GetChance(_onTriggerChance) && !_isTriggered) {
                // The short random delay of 0.1 to 0.2s staggers neighbouring obstacles;
                // _isTriggered is checked again in the callback because it may have changed
                // during the wait.
                LeanTween.value(gameObject, 0f, 1f, Random.Range(0.1f, halfBackRotateWait)).setOnComplete(() => {
                    if (!_isTriggered) {
                        _isTriggered = true;
                        DecideMoveTypeAndStart();
                    }
                });
            }
            if (_type == ManipulationType.OnTriggerRotate && VELTEREL_Utilities.GetChance(_onTriggerChance) && !_isTriggered) {
                LeanTween.value(gameObject, 0f, 1f, Random.Range(0.1f, halfBackRotateWait)).setOnComplete(() => {
                    if (!_isTriggered) {
                        _isTriggered = true;
                        DecideRotateTypeAndStart();
                    }
                });
            }
            // Free fall only switches on gravity for the Rigidbody found in Awake; OnDisable
            // switches it back.
            if (_type == ManipulationType.OnTriggerFreeFall && VELTEREL_Utilities.GetChance(_onTriggerChance) && !_isTriggered) {
                LeanTween.value(gameObject, 0f, 1f, Random.Range(0.1f, halfBackRotateWait)).setOnComplete(() => {
                    if (!_isTriggered) {
                        _isTriggered = true;
                        rb.useGravity = true;
                    }
                });
            }
        }
    }
    void StartMovementBasedOnType() {
        // Only Move and Rotate start here. The OnTrigger types wait for OnTriggerEnter,
        // OnTriggerFreeFall falls to default, and Static never moves.
        switch (_type) {
            case ManipulationType.Move:
                DecideMoveTypeAndStart();
                break;
            case ManipulationType.Rotate:
                DecideRotateTypeAndStart();
                break;
            case ManipulationType.OnTriggerMove:
                break;
            case ManipulationType.OnTriggerRotate:
                break;
            case ManipulationType.Static:
                break;
            default:
                break;
        }
    }
    void DecideRotateTypeAndStart() {
        // Normal and Step turn repeatedly without flipping. HalfAndBack flips direction after each
        // turn. Once turns a single time.
        switch (_rotType) {
            case RotateType.Normal:
                _easeTypeFirstHalf = LeanTweenType.linear;
                StartCoroutine(Rotate(false));
                break;
            case RotateType.HalfAndBack:
                _easeTypeFirstHalf = LeanTweenType.easeInOutSine;
                StartCoroutine(Rotate());
                break;
            case RotateType.Step:
                _easeTypeFirstHalf = LeanTweenType.linear; 
                StartCoroutine(Rotate(true));
                break;
            case RotateType.Once:
                StartCoroutine(RotateOnce());
                break;
            default:
                break;
        }
    }
    void DecideMoveTypeAndStart() {
        // Sin eases both halves. SuddenInSlowBack jumps out quickly with easeOutExpo and comes
        // back linearly. Step and Once use their own coroutines.
        switch (_moveType) {
            case MoveType.Sin:
                _easeTypeFirstHalf = LeanTweenType.easeInOutSine;
                _easeTypeSecondHalf = LeanTweenType.easeInOutSine;
                StartCoroutine(Move());
                break;
            case MoveType.SuddenInSlowBack:
                _easeTypeFirstHalf = LeanTweenType.easeOutExpo;
                _easeTypeSecondHalf = LeanTweenType.linear;
                StartCoroutine(Move());
                break;
            case MoveType.Step:
                _easeTypeFirstHalf = LeanTweenType.linear;
                _easeTypeSecondHalf = LeanTweenType.linear;
                StartCoroutine(MoveStep());
                break;
            case MoveType.Once:
                StartCoroutine(MoveOnce());
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Turns by _rotAngle over t seconds around the object's current local axis taken in world
    /// space; N axes use the reversed axis. Trigger-started move and rotate types use the inspector
    /// ease, and all others use linear.
    /// </summary>
    void RotateBasedOnAxis(float t) {
        LeanTweenType easeType = LeanTweenType.linear;
        if (_type == ManipulationType.OnTriggerMove || _type == ManipulationType.OnTriggerRotate) {
            easeType = _onTriggerEaseType;
        }
        switch (_axis) {
            case OnAxis.X:
                LeanTween.rotateAround(gameObject, transform.right, _rotAngle, t).setEase(easeType);
                break;
            case OnAxis.Y:
                LeanTween.rotateAround(gameObject, transform.up, _rotAngle, t).setEase(easeType);
                break;
            case OnAxis.Z:
                LeanTween.rotateAround(gameObject, transform.forward, _rotAngle, t).setEase(easeType);
                break;
            case OnAxis.NX:
                LeanTween.rotateAround(gameObject, -transform.right, _rotAngle, t).setEase(easeType);
                break;
            case OnAxis.NY:
                LeanTween.rotateAround(gameObject, -transform.up, _rotAngle, t).setEase(easeType);
                break;
            case OnAxis.NZ:
                LeanTween.rotateAround(gameObject, -transform.forward, _rotAngle, t).setEase(easeType);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// After a flip, the next HalfAndBack turn undoes the previous one.
    /// </summary>
    void OppositeRotateAngle() {
        _rotAngle = _rotAngle * (-1);
    }
    /// <summary>
    /// Sets an absolute offset from the Awake position on each tween update, so the object's path
    /// depends only on val; N axes move the negative way.
    /// </summary>
    void UpdatePositionFromDef(float val) {
        switch (_axis) {
            case OnAxis.X:
                transform.localPosition = new Vector3(_defPos.x + (val), _defPos.y, _defPos.z);
                break;
            case OnAxis.Y:
                transform.localPosition = new Vector3(_defPos.x, _defPos.y + (val), _defPos.z);
                break;
            case OnAxis.Z:
                transform.localPosition = new Vector3(_defPos.x, _defPos.y, _defPos.z + (val));
                break;
            case OnAxis.NX:
                transform.localPosition = new Vector3(_defPos.x - (val), _defPos.y, _defPos.z);
                break;
            case OnAxis.NY:
                transform.localPosition = new Vector3(_defPos.x, _defPos.y - (val), _defPos.z);
                break;
            case OnAxis.NZ:
                transform.localPosition = new Vector3(_defPos.x, _defPos.y, _defPos.z - (val));
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Works like UpdatePositionFromDef but measures from a given point, so MoveStep can chain
    /// steps from where the previous one ended.
    /// </summary>
    void UpdatePositionFromReference(float val, Vector3 pos) {
        switch (_axis) {
            case OnAxis.X:
                transform.localPosition = new Vector3(pos.x + (val), pos.y, pos.z);
                break;
            case OnAxis.Y:
                transform.localPosition = new Vector3(pos.x, pos.y + (val), pos.z);
                break;
            case OnAxis.Z:
                transform.localPosition = new Vector3(pos.x, pos.y, pos.z + (val));
                break;
            case OnAxis.NX:
                transform.localPosition = new Vector3(pos.x - (val), pos.y, pos.z);
                break;
            case OnAxis.NY:
                transform.localPosition = new Vector3(pos.x, pos.y - (val), pos.z);
                break;
            case OnAxis.NZ:
                transform.localPosition = new Vector3(pos.x, pos.y, pos.z - (val));
                break;
            default:
                break;
        }
    }
    IEnumerator MoveOnce() {
        yield return new WaitForSeconds(_startDelay);
        float t = GetTimeFromSpeedVal();
        float amt = GetMoveAmt();
        // Moves once from the Awake position out to the full move amount and stays there; the
        // later setEase call leaves _onTriggerEaseType as the ease.
        LeanTween.value(gameObject, 0f, amt, t).setEase(_easeTypeFirstHalf).setOnUpdate((value) => { UpdatePositionFromDef(value); }).setEase(_onTriggerEaseType);
    }
    IEnumerator Move() {
        yield return new WaitForSeconds(_startDelay);
        float t = GetTimeFromSpeedVal();
        float amt = GetMoveAmt();
        // Each half lasts t, and the coroutine waits t before starting the next. At Medium speed
        // and Large amount, the object goes 17 units out in 1.5 s and back in 1.5 s, over and
        // over.
        while (true) {
            LeanTween.value(gameObject, 0f, amt, t).setEase(_easeTypeFirstHalf).setOnUpdate((value)=> { UpdatePositionFromDef(value); });
            yield return new WaitForSeconds(t);
            LeanTween.value(gameObject, amt, 0f, t).setEase(_easeTypeSecondHalf).setOnUpdate((value)=> { UpdatePositionFromDef(value); });
            yield return new WaitForSeconds(t);
        }
    }
    IEnumerator MoveStep() {
        transform.localPosition = _defPos;
        yield return new WaitForSeconds(_startDelay);
        float amt = GetMoveStepAmt();
        int cycleCount = 0;
        int dir = 1;
        while (true) {
            // Snapping back before every outward cycle (0, 2, 4 ...) stops small leftover offsets
            // from building up across cycles.
            if (cycleCount % 2 == 0) {
                transform.localPosition = _defPos;
            }
            for (int i=0; i<_moveStepCount; i++) {
                _currPos = transform.localPosition;
                // The lambda reads the field _currPos, which is set just before each step starts,
                // so each step adds amt*dir to where the last one ended. Example: Large with 3
                // steps gives 17/4 = 4.25 units a step, 12.75 units out and then 12.75 back.
                LeanTween.value(gameObject, 0f, amt*dir, _stepTime).setEase(_easeTypeFirstHalf).setOnUpdate((value) => { UpdatePositionFromReference(value, _currPos); });
                // Waiting _stepTime plus _stepWait lets each step's tween finish before the next
                // position is captured.
                yield return new WaitForSeconds(_stepTime + _stepWait);
            }
            dir *= -1;
            cycleCount++;
        }
    }
    IEnumerator RotateOnce() {
        yield return new WaitForSeconds(_startDelay);
        float t = GetTimeFromSpeedVal();
        RotateBasedOnAxis(t);
    }
    IEnumerator Rotate(bool isStep = false) {
        yield return new WaitForSeconds(_startDelay);
        // Step turns take _stepTime; the other types take the speed-based time.
        float t = (isStep) ? _stepTime : GetTimeFromSpeedVal();
        while (true) {
            RotateBasedOnAxis(t);
            yield return new WaitForSeconds(t);
            // With _rotAngle 90, HalfAndBack swings +90 and then -90, with a 0.2 s pause after
            // each turn; Normal repeats the same +90 turn.
            if (_rotType == RotateType.HalfAndBack) {
                OppositeRotateAngle();
                yield return new WaitForSeconds(halfBackRotateWait);
            }
            if (isStep) {
                yield return new WaitForSeconds(_stepWait);
            }
        }
    }
    float GetTimeFromSpeedVal() {
        // Low, Medium and Fast (1, 2, 4) give 3, 1.5 and 0.75 seconds.
        return _speedTimeFactor / (int)_speed;
    }
    float GetMoveAmt() {
        if (_moveAmt == MoveAmount.Custom) {
            return _customMoveAmount;
        }
        return (int)_moveAmt;
    }
    float GetMoveStepAmt() {
        if (_moveAmt == MoveAmount.Custom) {
            return _customMoveAmount / _moveAmtFactor;
        }
        // A step is a quarter of the full amount, for example Medium 12 gives 3 units.
        return (int)_moveAmt / _moveAmtFactor;
    }
}
