/*
 * Drives one coin. After a magnet-active pickup zone touches it, it moves each frame toward the
 * player at the player's current speed. When it touches the player, it emits particles at its
 * spot, adds one coin, plays the parent's audio and hides itself.
 */
using UnityEngine;

sealed class CoinsControls : MonoBehaviour
{
    #region Properties

    internal GameObject GO { get { return gameObject; }}

    internal Transform T { get { return transform; }}

    internal bool IsMoveToPlayer { get { return isMoveToPlayer;} set{isMoveToPlayer = value;} }

    #endregion

    #region Variables

    private Transform parentT;
    private bool isMoveToPlayer;

    #endregion

    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        // The parent is cached because the pickup sound plays from it, not from the coin that is
        // deactivated in the same step.
        parentT = T.parent;
    }

    void Update()
    {
        MoveSmoothlyToPlayer();
    }

    internal void MoveSmoothlyToPlayer()
    {
        if(!IsMoveToPlayer) return;

        // MoveTowards never passes the target, so the step is capped by the remaining distance.
        float speed = PlayerControls.Instance.CurrentSpeed * Time.deltaTime;
        T.position = Vector3.MoveTowards(T.position, PlayerControls.Instance.T.position, speed);
    }

    void OnTriggerEnter(Collider col)
    {
        if(col.tag == "CoinsCollider" && PickupControls.Instance.IsMagnetActive)
        {
            IsMoveToPlayer = true;
        }

        if(col.tag == "Player")
        {
            CoinsGenerator.Instance.CoinsParticle.transform.position = T.position;
            CoinsGenerator.Instance.CoinsParticle.Emit(5);
            PurchaseControls.Instance.IncreaseCollectedCoinsCount(1);

            parentT.audio.Play();
            GO.SetActive(false);
            return;
        }
    }
}
