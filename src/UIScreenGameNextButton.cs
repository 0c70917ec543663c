/*
 * An empty view behaviour for the next button, with no fields or handlers.
 */
using Belvolix;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIScreenGameNextButton : ViewBehaviour
{
}
