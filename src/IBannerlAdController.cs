/*
 * Banner controller contract that adds a settable OnVideoLoadedChanged callback to IAdController.
 */
using System;

public interface IBannerlAdController : IAdController
{
	Action OnVideoLoadedChanged { get; set; }
}
