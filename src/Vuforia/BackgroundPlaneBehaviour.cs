/*
 * Declares an empty Vuforia subclass of BackgroundPlaneAbstractBehaviour that adds no members.
 */
using UnityEngine;

namespace Vuforia
{
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
	}
}
