/*
 * Empty MonoBehaviour base class that declares no members.
 */
using UnityEngine;

public class ListItemCollectionBaseClass : MonoBehaviour
{
}
