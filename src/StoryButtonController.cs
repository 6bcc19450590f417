/*
 * Empty component that declares no fields or methods.
 */
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;


public class StoryButtonController : MonoBehaviour
{
}
