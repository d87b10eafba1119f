/*
 * Each frame, zooms and pans the main orthographic camera toward the average position of the
 * active players, or onto a focus point for a set period. It then clamps the view inside the
 * original frame. Afterwards it scales and moves the GameManager's transform to match the zoom.
 * FocusOn starts a focus, which ends through UnFocus when focusTimer is over. ResetUnFocusTimer
 * holds the default framing until unfocusTimer is over.
 */
using UnityEngine;

namespace Splash
{
    public class ZoomingCamera : MonoBehaviour
    {
        GameManager gameManager;

        /// <summary>
        /// Captured in Start; ResetGameManager restores them.
        /// </summary>
        Vector3 GM_OriginPos;
        float GM_OriginScale;

        ScreenShaker m_ScreenShaker;
        MovingCamera m_MovingCamera;

        public Vector3 originPos;
        public Vector3 zoomingPos;
    	public Vector3 focusPos = Vector3.zero;
    	
        public float cameraScale;
        public float originCameraSize;
        /// <summary>
        /// cameraSize is clamped each frame between this and the starting orthographic size.
        /// </summary>
        const float minCameraSize = 4f;
        float cameraSize;
        /// <summary>
        /// Each frame closes the remaining gap by deltaTime times this factor, which gives an
        /// easing approach.
        /// </summary>
        float smoothFactor = 3;
        
        public bool focus = false;
        public GameObject DashpactPrefab;
        GameObject currentDashpact;
        Chronometer unfocusTimer = new Chronometer(-1f, 2f);
        Chronometer focusTimer = new Chronometer(-1f, 0f);

    	GameObject m_Darken;

        public bool lockCamera;

    	void Start()
    	{
    		GameObject gameManagerObject = GameObject.Find("GameManager");
    		if (gameManagerObject != null)
    			gameManager = gameManagerObject.GetComponent<GameManager>();
    		m_ScreenShaker = GetComponent<ScreenShaker>();
    		m_MovingCamera = GetComponent<MovingCamera>();

    		originPos = transform.position;
    		zoomingPos = originPos;
    		originCameraSize = Camera.main.orthographicSize;
    		cameraSize = originCameraSize;

    		if (gameManager != null)
    		{
    			GM_OriginPos = gameManager.transform.position;
    			GM_OriginScale = gameManager.transform.localScale.x;
    		}

    		m_Darken = transform.GetChild(0).gameObject;
        }

        void ScaleGameManager()
        {
            // The zoom ratio: a start size of 5 with a current size of 4 gives 0.8. The
            // GameManager's offset from the view's bottom-left corner is scaled by the same ratio.
            cameraScale = cameraSize / originCameraSize;
            gameManager.transform.localScale = new Vector3(cameraScale, cameraScale, cameraScale);
            gameManager.transform.position = zoomingPos + (-new Vector3(-Camera.main.aspect * originCameraSize, -originCameraSize) + GM_OriginPos) * cameraScale + new Vector3(-Camera.main.aspect * cameraSize, -cameraSize);
        }

        void ResetGameManager()
        {
            gameManager.transform.position = GM_OriginPos;
            gameManager.transform.localScale = new Vector3(GM_OriginScale, GM_OriginScale, GM_OriginScale);
        }
        
        void Update()
        {
            
    		if (gameManager == null)
    		{
    			if (GameObject.Find("GameManager") != null)
    			{
    				gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    				if (gameManager != null)
    				{
    					GM_OriginPos = gameManager.transform.position;
    					GM_OriginScale = gameManager.transform.localScale.x;
    				}
    			}
    			else
    			{
    				return;
    			}
    		}

    		// The focus period runs on gameManager.realtimeDeltaTime, while the unfocus hold uses
    		// Time.deltaTime.
    		focusTimer.Update(gameManager.realtimeDeltaTime);
    		if (focus && focusTimer.Over())
    		{
    			UnFocus();
    		}
    		unfocusTimer.Update(Time.deltaTime);
            // Counts players that are not in respawn movement, plus any object with a GhostPlayer.
            int playersLength = 0;
            Vector3 averagePlayersPos = Vector3.zero;
            foreach (GameObject playerObject in gameManager.players)
            {
                if (playerObject != null)
                {
    				if((playerObject.GetComponent<PlayerCharacter>() != null && (!playerObject.GetComponent<PlayerCharacter>().isRespawning || !(playerObject.GetComponent<PlayerCharacter>().respawnMoveTime > 0 ))) || (playerObject.GetComponent<GhostPlayer>() != null)) 
    				{
    					playersLength++;
    					averagePlayersPos += playerObject.transform.position;
    				}
                }
            }
            if (playersLength > 0)
                averagePlayersPos = averagePlayersPos / (float)playersLength;

            // Sums each counted player's distance from the average, and the sum becomes the target
            // camera size. In this loop a GhostPlayer must also be enabled.
            float longestPlayerSquareDif = 0;
            foreach (GameObject playerObject in gameManager.players)
            {
                if (playerObject != null)
                {
    				if ((playerObject.GetComponent<PlayerCharacter>() != null && (!playerObject.GetComponent<PlayerCharacter>().isRespawning || !(playerObject.GetComponent<PlayerCharacter>().respawnMoveTime > 0 )))
    					|| (playerObject.GetComponent<GhostPlayer>() != null && playerObject.GetComponent<GhostPlayer>().enabled))
    				{
    					// An object counted through its PlayerCharacter that also has a disabled
    					// GhostPlayer in super mode adds a fixed 5.4 instead of its distance.
    					if (playerObject != null && playerObject.GetComponent<GhostPlayer>() != null && !playerObject.GetComponent<GhostPlayer>().enabled && playerObject.GetComponent<SuperManager>().superMode)
    						longestPlayerSquareDif += 5.4f;
    					else
    						longestPlayerSquareDif += (playerObject.transform.position - averagePlayersPos).magnitude;
    				}
                }
    		}
    		if (!lockCamera)
    		{
    			if (focus)
    			{
    				// With exactly two counted players the focus size is set to 2.7 before the
    				// clamp below runs.
    				if (playersLength == 2)
    					cameraSize = 2.7f;
    				zoomingPos = focusPos;
    			}
    			else
    			{
    				// Removes the shake and moving-camera offsets so that easing is measured from
    				// the base position.
    				Vector3 rawCameraPos = Camera.main.transform.position - m_ScreenShaker.deltaPos;
    				if (m_MovingCamera != null)
    					rawCameraPos -= m_MovingCamera.movingPos;
    				if (unfocusTimer.Over() && !gameManager.Intro)
    				{

    					// Zooms in only when the summed spread is below the original size and at
    					// least two players count. Otherwise it eases back to the original frame.
    					if (longestPlayerSquareDif < originCameraSize && playersLength >= 2)
    					{
    						zoomingPos += (averagePlayersPos + originPos - rawCameraPos) * Time.deltaTime * smoothFactor;
    						cameraSize += (longestPlayerSquareDif - Camera.main.orthographicSize) * Time.deltaTime * smoothFactor;
    					}
    					else
    					{
    						cameraSize += (originCameraSize - Camera.main.orthographicSize) * Time.deltaTime * smoothFactor;
    						zoomingPos += (originPos - rawCameraPos) * Time.deltaTime * smoothFactor;
    					}
    				}
    				else {
    					cameraSize += (originCameraSize - Camera.main.orthographicSize) * Time.deltaTime * smoothFactor;
    					zoomingPos += (originPos - rawCameraPos) * Time.deltaTime * smoothFactor;
    				}
    			}
    		}else{
    			// A locked camera follows the average position but leaves the zoom unchanged.
    			Vector3 rawCameraPos = Camera.main.transform.position - m_ScreenShaker.deltaPos;
    			zoomingPos += (averagePlayersPos + originPos - rawCameraPos) * Time.deltaTime * smoothFactor;
    		}

            if (cameraSize > originCameraSize)
            {
                cameraSize = originCameraSize;
            }
            if (cameraSize < minCameraSize)
            {
                cameraSize = minCameraSize;
            }

            float originPosX = originPos.x;
            float originPosY = originPos.y;
            if (m_MovingCamera != null)
            {
                originPosX += m_MovingCamera.movingPos.x;
                originPosY += m_MovingCamera.movingPos.y;
            }

            float zoomingPosX = zoomingPos.x;
            float zoomingPosY = zoomingPos.y;
            // Keeps the zoomed view inside the original view's vertical extent, shifted by any
            // moving-camera offset.
            if (zoomingPosY + cameraSize > originPosY + originCameraSize)
            {
                zoomingPosY = (originPosY + originCameraSize) - cameraSize;
            }
            else if (zoomingPosY - cameraSize < originPosY - originCameraSize)
            {
                zoomingPosY = (originPosY - originCameraSize) + cameraSize;
            }

            if (zoomingPosX + Camera.main.aspect * cameraSize > originPosX + Camera.main.aspect * originCameraSize)
            {
                zoomingPosX = originPosX + (Camera.main.aspect * originCameraSize - Camera.main.aspect * cameraSize);
            }
            else if (zoomingPosX - Camera.main.aspect * cameraSize < originPosX - Camera.main.aspect * originCameraSize)
            {
                zoomingPosX = originPosX - (Camera.main.aspect * originCameraSize - Camera.main.aspect * cameraSize);
            }
            zoomingPos = new Vector3(zoomingPosX, zoomingPosY, 0);
            
            Camera.main.orthographicSize = cameraSize;
    		// zoomingPos is relative to originPos, and the shake is added back only here.
    		transform.position = zoomingPos + m_ScreenShaker.deltaPos + originPos;

            ScaleGameManager();
        }

    	/// <summary>
    	/// Restarts focusTimer with the given period; Update calls UnFocus once it is over.
    	/// </summary>
    	public void FocusOn(Vector3 position, float period)
    	{
            focusTimer.period = period;
    		focusTimer.Reset();
            focus = true;
    		focusPos = position;
        }

        /// <summary>
        /// Spawns the Dashpact effect with a random tilt between 0 and 45 degrees and destroys it
        /// after half a second.
        /// </summary>
        public void SpawnBigStar(Vector3 position)
        {
            currentDashpact = GameObject.Instantiate(DashpactPrefab);
            Destroy(currentDashpact, 0.5f);
            currentDashpact.transform.position = position;
            currentDashpact.transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 45f));
            currentDashpact.GetComponent<Spine.Unity.SkeletonAnimation>().timeScale = 1;
        }

        /// <summary>
        /// Restores the effect's animation speed if it still exists.
        /// </summary>
        public void UnFocus()
    	{
            focus = false;
    		focusPos = Vector3.zero;
            if (currentDashpact != null)
                currentDashpact.GetComponent<Spine.Unity.SkeletonAnimation>().timeScale = 1;
        }

        public void ResetUnFocusTimer()
        {
            unfocusTimer.Reset();
        }

    	/// <summary>
    	/// Toggles the camera's first child.
    	/// </summary>
    	public void Darken(bool dark)
    	{
    		m_Darken.SetActive(dark);
    	}
    }
}
