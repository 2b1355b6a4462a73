using UnityEngine;


// enum ----------------------------------------------------------- //
/// <summary>
///  방향
/// </summary>
public enum DIRECTION { NONE, UP, DOWN, LEFT, RIGHT, RANDOM }
