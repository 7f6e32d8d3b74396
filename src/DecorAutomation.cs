/*
 * Fans out the direct children once at start, then shrinks this object each late frame while it
 * sits behind z = 0, restoring full scale otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecorAutomation : MonoBehaviour
{
    private List<GameObject> children = new List<GameObject>();
    
    [Header("Decor Rotation Setup")]
    [SerializeField] private float MaximumChildPosition = 6;
    [SerializeField] private float MaximumChildRotation = 30;
    
    [Header("Decor Scale Setup")]
    [SerializeField] private float MaxDistance = 102;
    private float CurrentChildPosition;
    private float CurrentScale = 1;
    private float CurrentScaleX = 1;
    
    private void Start()
    {
        if (MaximumChildRotation != 0)
        {
            GetComponentsInChildren<Transform>();
            foreach (Transform child in transform)
            {
                // Yaw grows linearly with local x and is then negated: with the defaults (6, 30),
                // a child at x = 3 gets 15, applied as -15 degrees in world rotation.
                float newRotation = (child.transform.localPosition.x / MaximumChildPosition) * MaximumChildRotation;
                newRotation *= -1;
                child.transform.rotation = Quaternion.Euler(new Vector3(0,newRotation,0));
            
            }
        }
        
    }

    private void LateUpdate()
    {
        if (transform.position.z < 0)
        {
            // With z = -51 and MaxDistance 102, y and z scale to 0.5, while x uses 1.4 times the
            // distance and falls only to about 0.64; at z = -102, y and z reach zero.
            CurrentScale = 1-Mathf.Abs(transform.position.z / MaxDistance);
            CurrentScaleX = (1 - Mathf.Abs(transform.position.z / (MaxDistance 
                                                                   * 1.4f)));
            transform.localScale = new Vector3(CurrentScaleX,CurrentScale,CurrentScale);
        }
        else
        {
            transform.localScale = new Vector3(1,1,1);
        }
    }

  
}
