/*
 * Declares an empty subclass of CylinderTargetAbstractBehaviour in the Vuforia namespace.
 */
namespace Vuforia
{
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    {
    }
}
