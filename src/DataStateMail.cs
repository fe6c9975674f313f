/*
 * Serializable mail message with sender details, a read flag, an optional friend or guild
 * invitation, and attached usable and equipment items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DataStateMail
{
	public int id;
	public string title = "n/a";
	public string content = "n/a";
	public string from = "n/a";
	public bool read;
	public DataStateMail.InvitationType invitation = DataStateMail.InvitationType.None;
	public long fromID;
	public long time;
	public List<DataStateItemUsable> itemUsable = new List<DataStateItemUsable>();
	public List<DataStateItemEquipment> itemEquipment = new List<DataStateItemEquipment>();

	public bool ChkAttachment()
	{
		// Any single usable or equipment entry counts as an attachment.
		return this.itemUsable.Count > 0 || this.itemEquipment.Count > 0;
	}

	public enum InvitationType
	{
		None,
		Friend,
		Guild
	}
}
