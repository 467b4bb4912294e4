/*
 * Declares an empty Vuforia subclass of CloudRecoAbstractBehaviour that adds no members.
 */
using UnityEngine;

namespace Vuforia
{
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {
    }
}
