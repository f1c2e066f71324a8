using UnityEngine;

//强化规则
public class EnhanceRule : UIMessageBox
{

    protected override void OnLoad(UISystem.Navigation op)
    {
    }

    private void OnClickClose()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
    }
	// Use this for initialization
	void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
