using UnityEngine;

// A button's look: state 1 shows m_texture1, state 2 m_texture2; while pressed it shows the other state's texture
public class ButtonState : MonoBehaviour
{
	public Texture m_texture1;
	public Texture m_texture2;
	public bool m_bPressed;
	
	private int m_state = 1;
	
	public void SetState(int state)
	{
		m_state = state;
		ShowTexture(m_state == 1);
	}
	
	public void TouchDown()
	{
		m_bPressed = true;
		ShowTexture(m_state != 1);
	}
	
	public void TouchUp()
	{
		m_bPressed = false;
		ShowTexture(m_state == 1);
	}
	
	void ShowTexture(bool bFirst)
	{
		renderer.material.mainTexture = bFirst ? m_texture1 : m_texture2;
	}
}
