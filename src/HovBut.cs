/*
 * Empty MonoBehaviour, so attaching it adds no behavior.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HovBut : MonoBehaviour
{
}
