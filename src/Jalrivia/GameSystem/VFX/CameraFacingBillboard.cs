/*
 * Turns the object each frame to face the same way as the main camera, or the opposite way when
 * Flip is set, with the camera's up as its up. The camera is fetched again on enable and retried
 * whenever it is missing.
 */
using UnityEngine;

namespace Jalrivia.GameSystem.VFX
{
   public class CameraFacingBillboard: MonoBehaviour
   {
       public bool Flip;
       public Camera m_Camera;
       
       void Start()
       {
            m_Camera = Camera.main;
       }
       
       void OnEnable()
       {
            m_Camera = Camera.main;
       }
       
       void OnDisable()
       {
            m_Camera = null;
       }
       void Update()
       {
           if (m_Camera)
           {
               // The look target is one unit along the camera's forward, or behind it when
               // flipped, so the object's forward becomes parallel to the camera's.
               transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward * ((Flip == false) ? 1.0f : -1.0f),
                   m_Camera.transform.rotation * Vector3.up);
           }
           else
           {
               m_Camera = Camera.main;
           }
       }
   }
}
