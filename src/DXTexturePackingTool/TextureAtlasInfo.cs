/*
 * Plain data holders for a texture atlas: its name and size, plus a list of files, each holding a
 * file name and a frame rectangle.
 */
using UnityEngine;
using System.Collections;

internal class TextureFileInfo
{
	public string m_fileName;
	public Rect m_frame;
}

internal class TextureAtlasInfo
{
	public string m_atlasName;
	public Vector2 m_size;
	public ArrayList m_files = new ArrayList();
}
