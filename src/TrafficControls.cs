/*
 * Runs one traffic vehicle each frame while the game is not paused. The current ActionStates value
 * picks the behaviour: drive forward, change lane, play an accident, stand still or be destroyed.
 * A lane change is decided once, from a random roll taken at start plus distance, visibility and
 * road checks. SetTargetPosition then picks a neighbouring lane from the road last entered through
 * a "Road" trigger, and ChangeLane blinks a signal for a speed-scaled wait before easing sideways
 * and going back to Idle. Trigger callbacks share the spark, score and player-hit flags with
 * PlayerControls and ScoreManager, and DestroyVehicle hands the slot back to TrafficGenerator.
 */
using UnityEngine;

/// <summary>
/// Traffic vehicles controller class.
/// </summary>
internal sealed class TrafficControls : MonoBehaviour
{
	#region Serialized Fields

	/// <summary>
	/// Chooses which branch of UpdateActionState runs each frame; being serialized, the starting
	/// state can be set in the inspector.
	/// </summary>
	[SerializeField]
	private ActionStates currentActionState;

	[SerializeField]
	private Renderer leftSignalRenderer;

	[SerializeField]
	private Renderer rightSignalRenderer;

	[SerializeField]
	private Animation accidentAnimation;

	[SerializeField]
	private Animation signalAnimation;

	#endregion

	#region Private Fields

	//lantern change interval
	private float signalingInterval;
	
	/// <summary>
	/// Multiplied by Time.deltaTime in ChangeLane, so the SmoothDamp time follows frame time: at 60
	/// fps it is about 100 * 0.0167 ≈ 1.67 s.
	/// </summary>
	private const float smoothTime = 100f;
	private VehicleProperties vehicleProperties;
	private RoadProperties currentRoadProperties;
	private float targetLanePosition,velocity;
	/// <summary>
	/// isLaneChanged latches after the first lane change and nothing in this class clears it, so
	/// each vehicle changes lane at most once.
	/// </summary>
	private bool canChangeLane,isLaneChanged=false;
	/// <summary>
	/// laneChangingRate is a percentage threshold compared with the 0..99 roll; with the base 50,
	/// modifier 1 and difficulty 2 it becomes 52, so rolls 0..52 pass (53 in 100).
	/// </summary>
	private float laneChangingRate=50f,laneChangingRateModifier=1f,currentLaneChangingRate;
	private int laneNumber,targetLaneNumber;
	private bool  isSetTargetLane=false,isLaneChangingTime=false,isSetTargetLanePos,isBeginLaneChanging;
	private VisibilityControls visibilityControls;
	private int previousDifficulty;
	/// <summary>
	/// Base signal wait in seconds, scaled in ChangeLane by the player's top speed over current
	/// speed.
	/// </summary>
	private float signalWaitingTime=0.3f;
	private float passedSignalTime;
	private bool isSignaling=false;
	private SignalDirections signalDirection;
	private float passedSignalWaitingTime;
	private float rotateSpeed=3f;
	private float rotationValue;
	private float currentSignalWaitingTime;
	/// <summary>
	/// Once set, the "Player" trigger can no longer start an accident with this vehicle.
	/// </summary>
	private bool isTriggeredWithPlayer;
	/// <summary>
	/// isSparkActive stops the "Score" trigger from scoring during spark contact; isScoreTaken
	/// limits the vehicle to one score award.
	/// </summary>
	private bool isSparkActive;
	private bool isScoreTaken;
	#endregion
	
	#region Cached Properties

	internal ActionStates CurrentActionState {
		get {
			return this.currentActionState;
		}
		set {
			this.currentActionState = value;
		}
	}

	internal Renderer LeftSignalRenderer {
		get {
			return this.leftSignalRenderer;
		}
		set {
			this.leftSignalRenderer = value;
		}
	}

	internal Renderer RightSignalRenderer {
		get {
			return this.rightSignalRenderer;
		}
		set {
			this.rightSignalRenderer = value;
		}
	}

	internal Animation AccidentAnimation {
		get {
			return this.accidentAnimation;
		}
		set {
			this.accidentAnimation = value;
		}
	}

	internal Animation SignalAnimation {
		get {
			return this.signalAnimation;
		}
		set {
			this.signalAnimation = value;
		}
	}

	internal float SignalingInterval {
		get {
			return this.signalingInterval;
		}
		set {
			this.signalingInterval = value;
		}
	}

	internal bool CanChangeLane {
		get {
			return this.canChangeLane;
		}
		set {
			this.canChangeLane = value;
		}
	}

	internal int LaneNumber {
		get {
			return this.laneNumber;
		}
		set {
			this.laneNumber = value;
		}
	}

	internal int TargetLaneNumber {
		get {
			return this.targetLaneNumber;
		}
		set {
			this.targetLaneNumber = value;
		}
	}

	internal bool IsSetTargetLane {
		get {
			return this.isSetTargetLane;
		}
		set {
			this.isSetTargetLane = value;
		}
	}

	internal bool IsBeginLaneChanging {
		get {
			return this.isBeginLaneChanging;
		}
		set {
			this.isBeginLaneChanging = value;
		}
	}

	internal bool IsSetTargetLanePos {
		get {
			return this.isSetTargetLanePos;
		}
		set {
			this.isSetTargetLanePos = value;
		}
	}

	internal GameObject GO {

		get {
			return this.gameObject;
		}
	}

	internal Transform T {

		get {
			return this.transform;
		}
	}

	internal AudioSource Audio {
		get {
			return this.audio;
		}
	}
	#endregion

	#region Unity Events

	void Start ()
	{
		this.Initialize ();
	}

	/// <summary>
	/// Order matters: a state set by UpdateVisibleStatus or UpdateLaneChanging is only acted on by
	/// UpdateActionState in the next frame.
	/// </summary>
	void Update ()
	{
		if (GameManager.Instance.IsGamePaused) {
			return;
		}

		this.UpdateActionState ();
		this.UpdateVisibleStatus ();
		this.UpdateLaneChanging ();
		SetTrigger ();
	}

	#endregion

	#region Initialize Code Logic

	/// <summary>
	/// Components are cached first because SetPitch reads vehicleProperties.
	/// </summary>
	void Initialize ()
	{
		this.vehicleProperties = this.GetComponent<VehicleProperties> ();
		this.visibilityControls = this.GetComponentInChildren<VisibilityControls> ();
		this.SetPitch ();
		this.SetDifficulty ();
		this.SetLaneChangingRate ();
		
		if (SoundManager.Instance.IsSoundFxOff ()) {
			this.Audio.volume = 0f;
		}
	}


	void UpdateLaneChanging ()
	{
	
		// All must hold: theme above 1, the start roll passes, the vehicle is near enough,
		// visible, not yet changed, standing on a known road and allowed to change lane.
		if (RoadGenerator.Instance.ThemeNumber > 1 && this.IsLaneChangingTime () && this.IsLaneChangingDistance () && this.visibilityControls.IsVisible && !this.isLaneChanged && this.currentRoadProperties !=null && this.CanChangeLane) {
			this.CurrentActionState = ActionStates.LaneChanging;
			this.isLaneChanged = true;
		}

	}

	bool IsLaneChangingTime ()
	{
		return this.currentLaneChangingRate <= this.laneChangingRate;
	}

	bool IsLaneChangingDistance ()
	{
		// With DistanceToPlayer 100, a vehicle 99 units ahead fails (99 > 98) and passes once it
		// is 98 or fewer ahead.
		return this.T.position.z - PlayerControls.Instance.T.position.z <= TrafficGenerator.Instance.DistanceToPlayer - 2f;
	}

	void SetLaneChangingRate ()
	{
		// The int overload excludes the upper bound, giving 0..99, and it is rolled once at start,
		// so the decision is fixed for the vehicle's life.
		this.currentLaneChangingRate = UnityEngine.Random.Range (0, 100);
	}

	void SetDifficulty ()
	{
		// previousDifficulty starts at 0, so difficulty 0 leaves the rate at 50; this runs only
		// from Initialize.
		if (this.previousDifficulty == GameManager.Instance.Difficulty) {
			return;
		}
		this.laneChangingRate += this.laneChangingRateModifier * GameManager.Instance.Difficulty;
		this.previousDifficulty = GameManager.Instance.Difficulty;
	}

	void SetPitch ()
	{
		// Long vehicles get the lower pitch band, 1 to 1.2, others 1.2 to 1.5.
		this.Audio.pitch = this.vehicleProperties.isLongVehicle ? UnityEngine.Random.Range (1f, 1.2f) : UnityEngine.Random.Range (1.2f, 1.5f);   
	}

	#endregion

	#region Update Code Logic

	void UpdateActionState ()
	{
		// Stop does nothing, so the vehicle freezes in place; Accident also stops forward
		// movement.
		switch (this.CurrentActionState) {
		case ActionStates.Idle:
			this.ResetRotation ();
			this.MoveForward ();
			break;
		case ActionStates.LaneChanging:
			this.MoveForward ();
			this.SetTargetPosition ();
			this.ChangeLane ();
			break;
		case ActionStates.Accident:
			this.Accident ();
			break;
		case ActionStates.Stop:
			break;
		case ActionStates.Destroy:
			this.DestroyVehicle ();
			break;
		}
	}

	void MoveForward ()
	{
		this.T.position += this.T.forward * this.vehicleProperties.topSpeed * Time.deltaTime;
	}

	void ChangeLane ()
	{
		// SetTargetPosition runs just before this in the same frame, so the lane is chosen before
		// the signal starts.
		if (this.IsSetTargetLanePos) {
			if (!this.isSignaling) {
				this.passedSignalWaitingTime = Time.time;
				this.isSignaling = true;
				this.IsBeginLaneChanging = false;
                // Wait = playerTopSpeed * 0.3 / playerCurrentSpeed; top 40 at current 20 gives 0.6
                // s, so a slower player means a longer signal. At current speed 0 the float result
                // is infinity and the wait never ends.
                this.currentSignalWaitingTime=PlayerControls.Instance.gameObject.GetComponent<VehicleProperties>().topSpeed*this.signalWaitingTime/PlayerControls.Instance.CurrentSpeed;
				this.signalingInterval = this.currentSignalWaitingTime;
				// Both lamps are turned off before the blinking clip starts.
				this.ResetSignals ();
			}
			this.Signaling ();
			if (this.IsSignalWaitingTimeUp ()) {
				// Only x is smoothed; y and z are kept so MoveForward's motion continues during
				// the change.
				this.T.position = new Vector3 (Mathf.SmoothDamp (this.T.position.x, this.targetLanePosition, ref this.velocity, smoothTime  * Time.deltaTime), this.T.position.y, this.T.position.z);
				if (Mathf.Abs (this.T.position.x - this.targetLanePosition) < .2f) {
					this.ResetSignals ();
				}
				this.SetRotation ();
				// Within 0.2 units the vehicle counts as arrived; x is not snapped, and
				// ResetRotation in Idle straightens the heading.
				if (Mathf.Abs (this.T.position.x - this.targetLanePosition) < .2f) {
					this.CurrentActionState = ActionStates.Idle;
					this.isSetTargetLanePos = false;
					this.isSignaling = false;
					this.SignalAnimation.Stop ();
					this.RightSignalRenderer.enabled = false;
					this.LeftSignalRenderer.enabled = false;
				}
			}
		}
	}

	void Signaling ()
	{
		if (!this.isSignaling) {
			return;
		}
		if (this.SignalAnimation.isPlaying) {
			return;
		}
        // A clip is started only when none is playing, so the blink repeats by restarting after
        // each run.
        SignalAnimation.Play (signalDirection==SignalDirections.Left ? "animLeftSignal" : "animRightSignal");
	}

	void SetRotation ()
	{
		// Yaw follows the remaining offset: at x 2 with target 3, -((2 - 3) * 3) = 3 degrees,
		// turning toward +x and fading to 0 on arrival.
		this.rotationValue = -((this.T.position.x - this.targetLanePosition) * rotateSpeed);
		Quaternion target = Quaternion.Euler (0, this.rotationValue, 0);
		this.T.rotation = Quaternion.Slerp (this.T.rotation, target, this.rotateSpeed * Time.deltaTime);
	}

	void ResetRotation ()
	{
		if (Mathf.Abs (this.T.eulerAngles.y) > .01f) {
			Quaternion target = Quaternion.Euler (0, 0, 0);
			this.T.rotation = Quaternion.Slerp (this.T.rotation, target, this.rotateSpeed * Time.deltaTime);
		}
	}

	bool IsSignalWaitingTimeUp ()
	{
		// Strictly greater, so the move starts on the first frame after the wait has fully passed.
		return Time.time > (this.currentSignalWaitingTime + this.passedSignalWaitingTime);
	}

	void SetTrigger ()
	{
		// Once the player has had any accident, every vehicle latches this flag and cannot start a
		// new player accident.
		if (PlayerControls.Instance.IsAccidentDone) {
			this.isTriggeredWithPlayer = true;
		}
	}

	void ResetSignals ()
	{
		this.LeftSignalRenderer.enabled = false;
		this.RightSignalRenderer.enabled = false;
	}

	void SetTargetPosition ()
	{
		if (this.IsSetTargetLanePos) {
			return;
		}
		if (this.IsSetTargetLane) {
			return;
		}
		// Handles three lanes indexed 0..2 in lanesXPosition: lane 0 always goes right, lane 2
		// always left, lane 1 at random. LaneNumber is updated at once, so later scoring uses the
		// destination lane. Any other lane number leaves the target unchanged but still marks it
		// set.
		switch (this.LaneNumber) {
		case 0:
			this.TargetLaneNumber = this.LaneNumber + 1;
			this.targetLanePosition = currentRoadProperties.lanesXPosition [this.TargetLaneNumber];
			this.LaneNumber = this.TargetLaneNumber;
			this.signalDirection = SignalDirections.Right;
			break;
		case 1:
			// The int range gives 0 or 1, cast onto Right = 0 or Left = 1, a 50/50 pick.
			int number = UnityEngine.Random.Range (0, 2);
			this.signalDirection = (SignalDirections)number;
       
			if (this.signalDirection == SignalDirections.Right) {
				this.TargetLaneNumber = this.LaneNumber + 1;
				this.targetLanePosition = currentRoadProperties.lanesXPosition [this.TargetLaneNumber];
				this.LaneNumber = this.TargetLaneNumber;
			} else {
				this.TargetLaneNumber = this.LaneNumber - 1;
				this.targetLanePosition = currentRoadProperties.lanesXPosition [this.TargetLaneNumber];
				this.LaneNumber = this.TargetLaneNumber;
			}
			break;
		case 2:
			this.TargetLaneNumber = this.LaneNumber - 1;
			this.targetLanePosition = currentRoadProperties.lanesXPosition [this.TargetLaneNumber];
			this.signalDirection = SignalDirections.Left;
			this.LaneNumber = this.TargetLaneNumber;
			break;
		}
		this.IsSetTargetLanePos = true;
	}

	void OnTriggerEnter (Collider col)
	{
		// Passes unless respawn protection and respawn are both on.
		if (!PlayerControls.Instance.IsRespawnProtection || !PlayerControls.Instance.IsRespawn) {
			if (col.tag == "Spark" && !PlayerControls.Instance.IsAccidentDone) {
				// The score position is offset 1.3 to the side where AccidentDirection places the
				// vehicle relative to the player.
				switch (PlayerControls.Instance.AccidentDirection (this.T.position.x)) {
				case PlayerControls.AccidentDirections.Right:
					PlayerControls.Instance.SetSparksActivation (true, false, false);
					this.isSparkActive = true;
					if (!this.isScoreTaken) {
						ScoreManager.Instance.AddScore (PlayerControls.Instance.T.position.x + 1.3f,this.LaneNumber);
						this.isScoreTaken = true;						
					}
					break;
				case PlayerControls.AccidentDirections.Left:
					PlayerControls.Instance.SetSparksActivation (true, true, false);
					this.isSparkActive = true;
					if (!this.isScoreTaken) {
						ScoreManager.Instance.AddScore (PlayerControls.Instance.T.position.x - 1.3f,this.LaneNumber);
						this.isScoreTaken = true;
					}
					break;
				}
			}
			
			// A shield skips the collision entirely, and isTriggeredWithPlayer keeps it to one hit
			// per vehicle.
			if (col.tag == "Player" && !PlayerControls.Instance.IsShieldProtection && !this.isTriggeredWithPlayer) {
				this.CurrentActionState = ActionStates.Accident;
				PlayerControls.Instance.TriggeredVehiclePos = this.T.position;
				PlayerControls.Instance.TrafficVehicleProperties = this.vehicleProperties;
				PlayerControls.Instance.IsAccidentDone = true;
				if (!SoundManager.Instance.IsSoundFxOff ()) {
					PlayerControls.Instance.PlayTrafficAccidentSound ();
				}
				PlayerControls.Instance.SetSparksActivation (false, false, true);
				this.isSparkActive = false;
				this.isTriggeredWithPlayer = true;
			}
			
		}

		// Road tracking sits outside the respawn check, so lane positions stay current during
		// respawn.
		if (col.tag =="Road"){	
			this.currentRoadProperties = col.GetComponent<RoadProperties>();
		}

		// A vehicle already scored by a spark hit earns nothing more here.
		if (col.tag == "Score" && !this.isSparkActive && !this.isScoreTaken) {
			ScoreManager.Instance.AddScore(this.T.position.x,this.LaneNumber);
			this.isScoreTaken = true;
		}
	}

	void OnTriggerExit (Collider col)
	{
		// Leaving the spark zone makes the same SetSparksActivation(false, false, true) call as a
		// direct collision.
		if (col.tag == "Spark") {		
			PlayerControls.Instance.SetSparksActivation (false, false, true);
			this.isSparkActive = false;
		}
	}

	void Accident ()
	{
		// During respawn the Accident state stays but does nothing; afterwards ReduceLife runs on
		// each frame the state remains Accident.
		if (PlayerControls.Instance.IsRespawnProtection || PlayerControls.Instance.IsRespawn) {
			return;
		}
		PlayerControls.Instance.HittedObstacleLaneNumber = this.LaneNumber;
		PlayerControls.Instance.ReduceLife (null);
		
		// The clip starts only when it is not already playing, so it is not restarted mid-run.
		if (!this.AccidentAnimation.IsPlaying (this.AccidentAnimationName ())) {
			this.AccidentAnimation.Play (this.AccidentAnimationName ());
			this.LeftSignalRenderer.enabled = false;
			this.RightSignalRenderer.enabled = false;
			this.audio.mute = true;
		}
	}

	string AccidentAnimationName ()
	{
		if (this.vehicleProperties.isLongVehicle) {
			return "animPowerfulHit3";	
		}
		// Within 0.1 units of the player's x counts as a direct hit: below the player's maximum
		// speed gives animPowerfulHit2, at or above it animPowerfulHit1. Long vehicles always get
		// animPowerfulHit3.
		if (Mathf.Abs (this.T.position.x - PlayerControls.Instance.T.position.x) < 0.1f) {
			return (PlayerControls.Instance.CurrentSpeed < PlayerControls.Instance.PlayerVehicleProperties.maximumSpeed) ? "animPowerfulHit2" : "animPowerfulHit1";
		}
		return "animWeakHit";
	}

	void UpdateVisibleStatus ()
	{
		if (this.visibilityControls.IsVisible) {
			return;
		}
		// Invisible vehicles still ahead of the camera are kept; only those at or behind its z are
		// destroyed.
		if (this.T.position.z <= CameraMovement.Instance.CamT.position.z) {
			this.CurrentActionState = ActionStates.Destroy;
		}
	}

	internal void DestroyVehicle ()
	{
		// Removed from the list before GenerateVehicle runs, so the generator no longer counts
		// this vehicle.
		TrafficGenerator.Instance.generatedVehicles.Remove(this.GO);
		TrafficGenerator.Instance.GenerateVehicle (TrafficGenerator.Instance.GenerateCount);
		Destroy (this.GO);
	}

	#endregion

	#region Custom States

	internal enum ActionStates
	{
		Idle,
		LaneChanging,
		Accident,		
		Stop,
		Destroy
	}

	/// <summary>
	/// The order matters because SetTargetPosition casts a random 0 or 1 onto these values.
	/// </summary>
	enum SignalDirections
	{
		Right,
		Left
	}

	#endregion
}
