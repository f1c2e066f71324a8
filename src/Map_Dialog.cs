/*
 * Guide dialog that adds nothing of its own and uses StepDialog's Init and callback as they are.
 */
using UnityEngine;

public class Map_Dialog : StepDialog
{

}
