/*
 * Photo list container, read from the JSON field "PhotosItems".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OrbiterApp.Models
{
	public class PhotosView : BaseView
	{
		[JsonProperty(PropertyName = "PhotosItems")]
		public List<Photo> Items { get; set; }
	}
}
