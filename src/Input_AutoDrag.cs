/*
 * Forwards input-change notifications to the assigned Complaint's OnInputChanged.
 */
using UnityEngine;

public class Input_AutoDrag : MonoBehaviour {
   public Complaint complaint;
    void OnInputChanged(UnityEngine.Object obj) 
    {
       complaint.OnInputChanged(obj); 
    }
}
