/*
 * Passes calls on to the cutscene_tutorial on the "tutorial" object: endFadeIn runs setupTutorial,
 * endFadeOut runs actionTutorial, and tutorialText changes the shown text. activatePfx replays a
 * particle effect.
 */
using UnityEngine;

public class tut_anim_link : MonoBehaviour {
    private cutscene_tutorial cutscene;
    public GameObject p_fx;

    void Start()
    {
        cutscene = GameObject.Find("tutorial").transform.GetComponent<cutscene_tutorial>();

    }

    public void activatePfx()
    {
        ParticleSystem p_part = this.p_fx.GetComponent<ParticleSystem>();
        // Stopping first makes Play start the effect over from the beginning.
        if (p_part.isPlaying)
            p_part.Stop();
        p_part.Play();
    }

    public void deactivatePfx()
    {

    }

	public void endFadeIn(){
        if (cutscene)
        {
            cutscene.setupTutorial();
        }

    }
    
	public void endFadeOut(){
        if (cutscene)
        {
            cutscene.actionTutorial();
        }
    }

	void Update () {
	
	}

    public void tutorialText(TextTutorial p_txt)
    {
        this.cutscene.setTutorialText(p_txt );
    }


}
