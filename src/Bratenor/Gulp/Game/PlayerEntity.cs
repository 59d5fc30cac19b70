/*
 * Drives the player's agent. Each FixedUpdate turns the cached joystick axes into a Rigidbody move
 * that cannot push further out of cityBounds, and each gameplay Update makes the camera trail the
 * player at a height that grows with level. Eating shows bounty, kill and level-up labels and
 * emits kill-count signals. Being eaten records the killer, emits PlayerDead and fades the skinned
 * mesh to TransparentMaterial, and Respawn puts the saved material back and emits PlayerRespawned.
 * SetGameCameraPosition sets the offset and elevation that Update builds its follow target from.
 */
using System.Collections;
using Bratenor.Game.Core;
using Bratenor.Game.Pool;
using Bratenor.Game.Signal;
using Bratenor.Gulp.Input;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Bratenor.Gulp.Game
{
    public class PlayerEntity : AgentEntity
    {
        #region Private Members
        /// <summary>
        /// Joystick axes cached in Update and used in FixedUpdate, which may zero them to block
        /// movement past the city bounds.
        /// </summary>
        private float m_InputHorizontal;
        private float m_InputVertical;

        /// <summary>
        /// The camera follow target is rebuilt each gameplay Update. m_Elevation is its height and
        /// m_zOffset is subtracted from its z, and LevelUp changes both by 2.5.
        /// </summary>
        private Vector3 m_CameraPosition;
        private float m_Elevation;
        private float m_zOffset;
        /// <summary>
        /// The camera-minus-player offset captured when MoveCamTowardsPlayer ends. Only its z is
        /// used for following.
        /// </summary>
        private Vector3 m_CameraOffset;

        private Vector3 m_ScreenCenter;

        private Vector3 m_DeltaChange;

        private UITweener m_PositionTween;

        /// <summary>
        /// The skinned mesh's material from before the death fade, so GetOpaque can put it back.
        /// </summary>
        private Material m_OriginalMaterial;
        #endregion
        #region Public Members
        public BoxCollider cityBounds;
        public GameObject EatingLabel;
        public GameObject LevelUpLabel;
        public GameObject KillLabel;
        public Transform LabelCanvas;
        public VirtualJoystick Joystick;
        public Camera Camera;
        public string AgentWhoAte;
        public Material TransparentMaterial;
        [HideInInspector]
        public int KillCount;
        public int DeathCount;
        #endregion
        private void Start()
        {
            // Prepares 10 pooled EatingLabel objects for SetBountyText to draw from.
            PoolManager.WarmPool(EatingLabel, 10);
        }
        #region Override Methods
        public override Entity EntityType
        {
            get { return Entity.AGENT; }
        }

        protected override void LevelUp()
        {
            base.LevelUp();
            // Labels appear below level 25 and once at exactly 26. Above 26 the method returns
            // before vibrating or raising the camera, so the camera stops climbing after level 26.
            if (Level < 25)
            {
                CreateLevelUpLabel("Level Up");
            }
            else if (Level == 26)
            {
                CreateLevelUpLabel("Max Level Acheived");
            }

            if (Level > 26)
                return;

            if (AudioManager.instance.m_Vibration)
            {
                Handheld.Vibrate();
            }

            // Each level raises the follow height by 2.5 and, because Update subtracts m_zOffset,
            // moves the target 2.5 further along +z. For example, three level-ups add 7.5 to both.
            m_Elevation += 2.5f;
            m_zOffset -= 2.5f;
        }

        protected override void OnSpawned()
        {
            base.OnSpawned();
            // Integer division: a screen width of 1081 gives 540.
            m_ScreenCenter = new Vector3(Screen.width / 2, Screen.height / 2);
        }

        public override void OnEaten(AgentEntity eatenBy)
        {
            base.OnEaten(eatenBy);

            // The killer's Title and the new DeathCount are set before PlayerDead is emitted, so
            // listeners that receive this entity can read both.
            AgentWhoAte = eatenBy.Title;
            DeathCount++;

            Signal.Instance.Emit(SignalIdentifiers.Player.PlayerDead, this);

            // Stays off until Respawn turns it back on.
            Collider.enabled = false;
            // This must run before GetTransparent swaps in TransparentMaterial, or the transparent
            // material would be saved instead.
            m_OriginalMaterial = GetComponentInChildren<SkinnedMeshRenderer>().material;
            StartCoroutine(GetTransparent());
        }

        protected override void OnEntityEat(GameEntityBase entity)
        {
            base.OnEntityEat(entity);
            // Only agents count as kills. They get a kill label a third of the screen height above
            // center and a KillCountUpdate signal with the new total, and every eaten entity still
            // shows its bounty.
            if (entity.EntityType == Entity.AGENT)
            {
                GameObject go = Instantiate(KillLabel, LabelCanvas);
                go.GetComponent<RectTransform>().position = new Vector3(Screen.width / 2, Screen.height / 2 + Screen.height / 3, 1);
                go.GetComponent<Text>().text = "You Killed " + (entity as AgentEntity).Title;
                KillCount++;
                Signal.Instance.Emit(SignalIdentifiers.Player.KillCountUpdate, KillCount);
            }
            SetBountyText(entity.Bounty);
        }

        #endregion

        #region Public Methods

        public override void Respawn()
        {
            base.Respawn();
            // Clears the death state and turns back on the collider that OnEaten disabled.
            IsDead = false;
            Collider.enabled = true;
            // GetOpaque relies on m_OriginalMaterial set in OnEaten, so Respawn should follow a
            // death.
            GetOpaque();
            Signal.Instance.Emit(SignalIdentifiers.Player.PlayerRespawned, this);
        }

        #endregion
        #region Unity Methods
        private void Update()
        {
            // Input is read every frame whatever the game state, and FixedUpdate throws it away
            // outside gameplay.
            m_InputHorizontal = Joystick.HorizontalAxis;
            m_InputVertical = Joystick.VerticalAxis;

            if (Director.Instance.CurrentGameState == Director.GameState.GamePlay)
            {
                // The camera lerps toward the target built in the previous frame before the target
                // is rebuilt. At 60 fps the lerp factor is 0.05 per frame.
                Camera.transform.position = Vector3.Lerp(Camera.transform.position, m_CameraPosition, Time.deltaTime * 3f);
                m_CameraPosition = new Vector3(transform.position.x, m_Elevation, transform.position.z + m_CameraOffset.z - m_zOffset);
            }
        }
        private void FixedUpdate()
        {
            // Outside gameplay the moving animation stops and the cached input is cleared, so no
            // movement is applied.
            if (Director.Instance.CurrentGameState != Director.GameState.GamePlay)
            {
                Animator.SetBool("AgentMoving", false);
                m_InputHorizontal = 0;
                m_InputVertical = 0;
                return;
            }

            Bounds bounds = cityBounds.bounds;
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;

            // Movement is the negated input, so positive horizontal input moves toward -x. When
            // the player is already below min.x, that input would push further out and is dropped,
            // while input back toward the bounds still works. The z checks follow the same rule.
            if (transform.position.x < min.x && m_InputHorizontal > 0)
                m_InputHorizontal = 0;
            else if (transform.position.x > max.x && m_InputHorizontal < 0)
                m_InputHorizontal = 0;

            if (transform.position.z < min.z && m_InputVertical > 0)
                m_InputVertical = 0;
            else if (transform.position.z > max.z && m_InputVertical < 0)
                m_InputVertical = 0;

            // Example: input (1, 0), Speed 5 and a fixed step of 0.02 give a delta of (-0.1, 0,
            // 0).
            m_DeltaChange = new Vector3(-1 * m_InputHorizontal, 0, -1 * m_InputVertical) * Time.deltaTime * Speed;

            if (m_InputHorizontal == 0 && m_InputVertical == 0)
            {
                Animator.SetBool("AgentMoving", false);
            }
            else
            {
                Animator.SetBool("AgentMoving", true);
            }

            Rigidbody.MovePosition(m_DeltaChange + transform.position);
            // Normalizing a zero delta gives zero, so MoveDirection is zero while there is no
            // input.
            MoveDirection = m_DeltaChange.normalized;
        }

        #endregion

        #region Private Methods
        private void CreateLevelUpLabel(string text)
        {
            GameObject go = Instantiate(LevelUpLabel, LabelCanvas);
            go.GetComponent<RectTransform>().position = new Vector3(Screen.width / 2, Screen.height / 2 + Screen.height / 4, 1);
            go.GetComponent<Text>().text = text;
        }

        private void SetBountyText(int bountyEaten)
        {
            // The pool can return null, and then no bounty label is shown.
            GameObject tempObj = PoolManager.SpawnObject(EatingLabel);

            if (tempObj == null)
            {
                return;
            }

            tempObj.GetComponent<RectTransform>().position = new Vector3(Screen.width / 2, Screen.height / 2, 1);
            tempObj.GetComponent<Text>().text = "+" + bountyEaten;
            tempObj.gameObject.SetActive(true);
        }

        #endregion

        #region Zoom Out And In Screen
        public void SetZoomedOutPosition()
        {
            // A fixed distant view, 15 units above the player and 50 units along +z.
            Camera.transform.position = new Vector3(transform.position.x, transform.position.y + 15, transform.position.z + 50);
        }

        public void SetGameCameraPosition()
        {
            // Target for the gameplay view, 10 units above and 10 units along +z. During the move
            // the player also turns to face a yaw of 180 degrees.
            Vector3 position = new Vector3(transform.position.x, transform.position.y + 10f, transform.position.z + 10f);
            StartCoroutine(MoveCamTowardsPlayer(position));
        }

        private IEnumerator MoveCamTowardsPlayer(Vector3 finalPos)
        {
            float elapsedTime = 0;
            Vector3 initialPos = Camera.transform.position;
            Quaternion finalRotation = Quaternion.Euler(0, 180, 0);

            while (elapsedTime < 1)
            {
                // Halving deltaTime makes the move take about two seconds. t can end slightly
                // above 1, which both Lerp calls clamp.
                elapsedTime += Time.deltaTime / 2;
                Camera.transform.position = Vector3.Lerp(initialPos, finalPos, elapsedTime);
                transform.rotation = Quaternion.Lerp(transform.rotation, finalRotation, elapsedTime);
                yield return null;
            }

            // The offset and height left by this move become the follow parameters for Update.
            // m_Elevation is overwritten here, which drops any height added by earlier level-ups,
            // while m_zOffset is kept.
            m_CameraOffset = Camera.transform.position - transform.position;
            Camera.transform.position = new Vector3(transform.position.x, Camera.transform.position.y, Camera.transform.position.z);
            // The camera's x is snapped to the player's before LookAt, so the view points straight
            // along z.
            Camera.transform.LookAt(transform);

            m_CameraPosition = Camera.transform.position;
            m_Elevation = m_CameraPosition.y;
        }
        #endregion

        #region Transparency
        private IEnumerator GetTransparent()
        {
            SkinnedMeshRenderer skinnedRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            // The mesh's material is replaced first, and its alpha is then eased toward 0.5.
            skinnedRenderer.material = TransparentMaterial;

            Color initialColor = skinnedRenderer.material.color;

            float elapsedTime = 0;

            while (elapsedTime < 1)
            {
                elapsedTime += Time.deltaTime;

                // Each frame moves alpha a deltaTime-sized fraction of the remaining gap to 0.5,
                // for about one second. For example, starting at 1 at 60 fps, about 60 steps leave
                // alpha near 0.68.
                float alpha = Mathf.Lerp(initialColor.a, 0.5f, Time.deltaTime);
                initialColor.a = alpha;
                skinnedRenderer.material.color = initialColor;

                yield return null;
            }
        }

        private void GetOpaque()
        {
            SkinnedMeshRenderer skinnedRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            skinnedRenderer.material = m_OriginalMaterial;

            Color initialColor = TransparentMaterial.color;
            initialColor.a = 1f;
            TransparentMaterial.color = initialColor;
        }
        #endregion

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                m_InputHorizontal = 0;
                m_InputVertical = 0;
            }
        }
    }
}
