/*
 * Holds only an enum of attachment kinds: NONE plus three named ones.
 */
using UnityEngine;

public class Attachment {

	public enum Type{
		NONE,

		PREPARED,
		GREEDY,
		LUCKY
	}


}
