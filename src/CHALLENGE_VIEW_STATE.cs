/*
 * Challenge screen states numbered zero to seven; NONE is the default.
 */
using UnityEngine;

public enum CHALLENGE_VIEW_STATE
{
	NONE = 0,
	SELECT_OPPONENT = 1,
	SELECT_THEME = 2,
	PARTIAL_RESULT = 3,
	QUIZ = 4,
	MY_RESULTS = 5,
	CHALLENGE_RESULTS = 6,
	FINISHING = 7,
};
