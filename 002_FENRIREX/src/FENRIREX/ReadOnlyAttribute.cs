/*
 * Empty PropertyAttribute subclass that carries no data, so only its type matters.
 */
using UnityEngine;

namespace FENRIREX
{
    public class ReadOnlyAttribute : PropertyAttribute
    {

    }
}
