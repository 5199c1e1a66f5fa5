using UnityEngine;

public enum BoxType
{
	kBoxType1,
	kBoxType2,
	kBoxType3,
	kBoxType4,
	kBoxType5,
	kBoxType6		// The special power: clears its whole column
}

// One cell of the board, and the box that stands in it
public class Box
{
	public int m_row;
	public int m_col;
	public Vector3 m_position;

	public GameObject m_boxGO;
	public string m_name;
	public BoxType m_type;

	public float m_animationStartTime;
	public float m_journeyLength;
	public bool m_bAnimating;
	public Vector3 m_newEndPoint;
	public bool m_bActive;
}
