/*
 * Challenge lifecycle states; UNDEFINED is zero, so unassigned fields read UNDEFINED.
 */
using UnityEngine;

public enum CHALLENGE_STATE
{
	UNDEFINED = 0, NONE, FIRST_MATCH, REMATCH, REMATCH_STARTED, SETUP_REMATCH, ARCHIEVED, DONE
};
