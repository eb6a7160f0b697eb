/*
 * Holds one gacha group's id, banner version and step, with a member list that starts empty rather
 * than null.
 */
using System.Collections.Generic;
using ApiData;

public class GachaItem
{
	public GachaItem(){
		this.m_Member = new List<GachaList>();
	}

	public int m_GachaGroupId { get; set; }
	public int m_BannerVersion { get; set; }
	public int m_Step { get; set; }
	public List<GachaList> m_Member { get; set; }
}
