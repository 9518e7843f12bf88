/*
 * Polls the object's particle system every half second and, once neither it nor its child systems
 * are alive, deactivates or destroys the object. Because the check starts in OnEnable, a
 * deactivated object checks again whenever it is re-enabled.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {

    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive ()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();	
        while(ps != null)
        {
            yield return new WaitForSeconds(0.5f);
            if(!ps.IsAlive(true))
            {
                // When OnlyDeactivate is set, the object stays in the scene and can be reused.
                if(OnlyDeactivate)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    Destroy(gameObject);
                }
                break;
            }
        }
    }

}
