using UnityEngine;
using UnityEngine.EventSystems;

using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using Bratenor.Game.Utility;

namespace Bratenor.Gulp.Game {
    public class CameraController : MonoBehaviour {
        public GameObject player;       //Public variable to store a reference to the player game object
        public float maxElevation = 20f;

        Vector3 offset;            //Private variable to store the offset distance between the player and camera

        // Use this for initialization
        void Start () 
        {
            // The offset comes from the scene layout at start, so player must be assigned by then.
            offset = transform.position - player.transform.position;
        }

        // LateUpdate is called after Update each frame
        void LateUpdate () 
        {
            // Once the player object is destroyed the camera stays where it is.
            if (player != null)
            {
                // Set the position of the camera's transform to be the same as the player's, but offset by the calculated offset distance.
                transform.position = player.transform.position + offset; 
            }
        }

        public void IncreaseElevation(float deltaElevation)
        {
            Debug.LogError("IncreaseElevation Called");
            if (offset.y < maxElevation)
            {
            	offset += Vector3.up * deltaElevation;
            }
        }
    }
}
