/*
 * A lazily created singleton that holds the current attachment. Setting the attachment makes the
 * terrain manager recompute its fog density.
 */
using UnityEngine;

public class AttachmentManager : MonoBehaviour {

	/**	Singleton */
	private static AttachmentManager instance;
	private Attachment.Type currAttachment;

	public static AttachmentManager Instance{
		get{
			if(instance == null){
				// The first access builds the manager on a new GameObject and parents it under the
				// game's manager container.
				instance = new GameObject("AttachmentManager").AddComponent<AttachmentManager>();
				
				instance.transform.parent = GameManager.ManagerContainer;
			}
			
			return instance;
		}
	}

	public static Attachment.Type CurrAttachment{
		get{
			return Instance.currAttachment;
		}
		set{
			Instance.currAttachment = value;

			Instance.UpdateAttachmentEffects();
		}
	}

	void UpdateAttachmentEffects(){
		GameManager.TerrainManagerObj.UpdateFogDensity();
	}
}
