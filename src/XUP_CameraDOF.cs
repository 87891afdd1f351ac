/*
 * Publishes a depth-of-field focus distance as shader globals each frame. The distance comes from
 * target if one is set. With AutoFocus it comes instead from a point found by a raycast every
 * AutoFocusEachTime seconds, which can be eased toward. manual_distance is always added before the
 * values are pushed.
 */
using UnityEngine;

[ExecuteInEditMode] 
public class XUP_CameraDOF : MonoBehaviour {

	
    public Transform target;
    public float manual_distance = 50f;
	public float aperture = 1f;
	public float power = 1f;
    public LayerMask hitLayer = 1;
    public float maxDistance = 100f;
    public bool AutoFocus;
    public float AutoFocusEachTime = 0.5f;
    public float interpolationScaler = 5f;
    public bool interpolateFocus;
    Vector3 current_pos, next_pos;
    float focu_timer;

    void Start()
    {
        
		    Shader.SetGlobalFloat("XUP_DOF_Distance", manual_distance);
		    Shader.SetGlobalFloat("XUP_DOF_Aperture", aperture);

            focu_timer = 0f;
            // Seeding both points at the ray's far end keeps the first eased frames from starting
            // at the world origin.
            next_pos = current_pos = transform.position + (transform.forward * maxDistance);

    }
			
	void Update()

	{
	
		float distance = 0f;

		if ( target != null )
			distance = Vector3.Distance(this.transform.position, target.position);
	
        if ( AutoFocus )
        {
			focu_timer -= Time.deltaTime;

            if ((focu_timer) < 0f)
            {

                focu_timer = AutoFocusEachTime;

                Transform camT = transform;
                RaycastHit hit;
                Vector3 newCenter = camT.forward;
                // Lowers the ray by 0.2 in world y, so focus is probed slightly below the view
                // centre.
                newCenter.y = newCenter.y - 0.2f;

                if (Physics.Raycast(camT.position, newCenter, out hit, maxDistance, hitLayer))
                {
                    next_pos = hit.point;
                }
                else
                {
                    next_pos = transform.position + (transform.forward * maxDistance);
                }

            }

            if (interpolateFocus)
            {             
                // Closes a fraction deltaTime*scaler of the gap each frame: a scaler of 5 at 60
                // fps closes about 8% per frame.
                current_pos = Vector3.Lerp(current_pos, next_pos, Time.deltaTime * interpolationScaler);
            }
            else
            {
                current_pos = next_pos;
                
            }

			distance = Vector3.Distance(current_pos, this.transform.position);
        }      
		    
		Shader.SetGlobalFloat("XUP_DOF_Distance", distance + manual_distance);		
		Shader.SetGlobalFloat("XUP_DOF_Aperture", aperture);

        // With distance 0, manual_distance 50 and fog end 100, this is (power, 0.5, aperture,
        // 0.02).
        Vector4 ap = new Vector4(power, (distance+manual_distance) / RenderSettings.fogEndDistance, aperture, 1.0f / (distance+manual_distance));

        Shader.SetGlobalVector("_XUP_DOF_Params", ap);
	}
}
