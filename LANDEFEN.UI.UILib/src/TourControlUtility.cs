/*
 * Reads a tour description file, Tour.xml in the StartExperience folder under the application base
 * directory, and resolves a sample index and a step index to a file path. GetURL and GetDoc each
 * load the root node through LoadRootNode, which also reads the SampleCount attribute. They then
 * call ParseChildNode to find the matching Step and return the text of its URL or DOC child,
 * joined to that folder. The parsed root and the sample count are cached for the life of the
 * instance, so later calls reuse the first load. Missing files and out-of-range indices throw,
 * while some structural mismatches return null.
 */
using System;



using System.Xml;

using System.IO;



namespace LANDEFEN.UI.UILib

{
	class TourControlUtility

	{

		/// <summary>
		/// Joined to mCurDirectory to locate the tour file.
		/// </summary>
		const string kFilePath = "Tour.xml";



		const string kStartExperience = "StartExperience";

		const string kSampleCount = "SampleCount";



		const string kSample = "Sample";

		const string kSampleIndex = "SampleIndex";



		const string kStepCount = "StepCount";



		const string kStep = "Step";

		const string kStepIndex = "StepIndex";



		const string kURL = "URL";

		const string kDOC = "DOC";



		/// <summary>
		/// Once this is set, LoadRootNode returns true at once and ignores its arguments.
		/// </summary>
		XmlNode mRootNode = null;



		/// <summary>
		/// Read from the root's SampleCount attribute; GetURL and GetDoc compare sampleIndex
		/// against it.
		/// </summary>
		int mSampleCount = 0;



		/// <summary>
		/// The tour file and the URL and DOC targets are all resolved relative to this folder.
		/// </summary>
		string mCurDirectory = AppDomain.CurrentDomain.BaseDirectory + "StartExperience";

		public System.Boolean LoadRootNode(System.String path, System.String nodeName)

		{

			if (mRootNode != null)

				return true;



			XmlDocument xmldocument = new XmlDocument();

			// With no resolver, external DTDs and entities are not fetched during Load.
			xmldocument.XmlResolver = null;



			if (path == null || path.Length == 0)

			{

				throw new ArgumentNullException("xml path");

			}



			// A missing file throws FileNotFoundException rather than returning false.
			FileInfo fileInfo = new FileInfo(path);

			if (!fileInfo.Exists)

			{

				throw new FileNotFoundException("The file was not found.", path);

			}



			xmldocument.Load(path);

			if (xmldocument == null)

				return false;



			// A bare name as XPath matches the document's top-level element of that name.
			mRootNode = xmldocument.SelectSingleNode(nodeName);

			if (mRootNode == null)

				return false;



			if (mRootNode.Attributes.Count < 1)

				return false;



			int i;

			for (i = 0; i < mRootNode.Attributes.Count; i++)

			{

				XmlNode attributeNode = mRootNode.Attributes.Item(i);

				if (attributeNode.Name == kSampleCount)

				{

					// int.Parse throws if the attribute value is not an integer.
					mSampleCount = int.Parse(attributeNode.Value);



					i = 0;

					break;

				}

			}



			// i is forced to 0 only on a match; otherwise the loop leaves it at the attribute
			// count. For example, with attributes a, b and SampleCount it returns true, while with
			// only a and b, i is 2 and it returns false.
			if (i > 0)

				return false;



			return true;

		}



		#region Public Methods

		/// <summary>
		/// Returns the full path named by the matching Step's URL child. It returns null when
		/// loading or lookup finds nothing, and throws when that file does not exist.
		/// </summary>
		public string GetURL(int sampleIndex, int stepIndex)

		{

			string path = System.IO.Path.Combine(mCurDirectory, kFilePath);

			bool isLoad = false;

			try

			{

				isLoad = LoadRootNode(path, kStartExperience);

			}

			catch (Exception exception)

			{

				throw exception;

			}



			if (!isLoad)

			{

				return null;

			}



			if (mRootNode == null)

				return null;



			// A sampleIndex equal to mSampleCount is accepted; only larger values throw.
			if (sampleIndex > mSampleCount)

				throw new System.Exception("sample index if large than sample count");

			// Seeded with the root; ParseChildNode replaces it only when a matching Step is found.
			XmlNode stepNode = mRootNode;



			bool isParseChild = ParseChildNode(mRootNode, sampleIndex, stepIndex, ref stepNode);

			if (!isParseChild)

				return null;



			if (stepNode != null)

			{

				// Only the first URL child counts: an empty one yields null, and a non-empty one
				// either returns or throws.
				for (XmlNode urlNode = stepNode.FirstChild; urlNode != null; urlNode = urlNode.NextSibling)

				{

					if (urlNode.Name == kURL)

					{

						if (urlNode.InnerText.Length < 1)

							return null;

						// If the text is an absolute path, Path.Combine returns it unchanged
						// instead of joining it to the folder.
						string sampleFile = System.IO.Path.Combine(mCurDirectory, urlNode.InnerText);

						FileInfo fileInfo = new FileInfo(sampleFile);

						if (!fileInfo.Exists)

						{

							throw new FileNotFoundException("The file was not found.", sampleFile);

						}



						return sampleFile;

						

					}

				}

			}



			return null;

		}



		/// <summary>
		/// Follows GetURL step for step, but reads the DOC child instead of URL.
		/// </summary>
		public string GetDoc(int sampleIndex, int stepIndex)

		{

			string path = System.IO.Path.Combine(mCurDirectory, kFilePath);

			bool isLoad = false;

			try

			{

				isLoad = LoadRootNode(path, kStartExperience);

			}

			catch (Exception exception)

			{

				throw exception;

			}



			if (!isLoad)

			{

				return null;

			}



			if (mRootNode == null)

				return null;



			if (sampleIndex > mSampleCount)

				throw new System.Exception("sample index if large than sample count");

			XmlNode stepNode = mRootNode;



			bool isParseChild = ParseChildNode(mRootNode, sampleIndex, stepIndex, ref stepNode);

			if (!isParseChild)

				return null;



			if (stepNode != null)

			{

				for (XmlNode urlNode = stepNode.FirstChild; urlNode != null; urlNode = urlNode.NextSibling)

				{

					if (urlNode.Name == kDOC)

					{

						if (urlNode.InnerText.Length < 1)

							return null;

						string sampleFile = System.IO.Path.Combine(mCurDirectory, urlNode.InnerText);

						FileInfo fileInfo = new FileInfo(sampleFile);

						if (!fileInfo.Exists)

						{

							throw new FileNotFoundException("The file was not found.", sampleFile);

						}



						return sampleFile;



					}

				}

			}



			return null;

		}



		#endregion



		/// <summary>
		/// Walks the children of parentNode. A Sample whose SampleIndex matches is searched
		/// recursively for its Step children, and a Step whose StepIndex matches is stored in
		/// stepNode.
		/// </summary>
		public bool ParseChildNode(XmlNode parentNode, int sampleIndex, int stepIndex, ref XmlNode stepNode)

		{

			for (XmlNode xmlNode = parentNode.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)

			{

				if (xmlNode.Name == kSample)

				{

					// Every Sample, matching or not, needs at least two attributes, or the whole
					// search returns false.
					if (xmlNode.Attributes.Count < 2)

						return false;



					// Attributes are visited in document order, so a StepCount placed after
					// SampleIndex is checked only after the recursive search.
					for (int i = 0; i < xmlNode.Attributes.Count; i++)

					{

						XmlNode sampleNode = xmlNode.Attributes.Item(i);
						if(sampleNode.Name == kSampleIndex && int.Parse(sampleNode.Value) == sampleIndex)
						{
							// The recursion's return value is dropped, so only stepNode tells the
							// caller whether a Step was found.
							ParseChildNode(xmlNode, sampleIndex, stepIndex, ref stepNode);
						}
							
						else if (sampleNode.Name == kStepCount && xmlNode.Attributes[kSampleIndex] != null && int.Parse(xmlNode.Attributes[kSampleIndex].Value) == sampleIndex)
						{
							// Only the StepCount of the matching Sample is checked; it throws here
							// when it is smaller than stepIndex.
							if (int.Parse(sampleNode.Value) < stepIndex)
								throw new System.Exception("Step index if large than step count");
						}
					}

				}



				else if (xmlNode.Name == kStep)

				{

					// A Step with no attributes ends the search at this level with false.
					if (xmlNode.Attributes.Count < 1)

						return false;

					for (int i = 0; i < xmlNode.Attributes.Count; i++)

					{

						XmlNode stepInfoNode = xmlNode.Attributes.Item(i);

						if(stepInfoNode.Name == kStepIndex && int.Parse(stepInfoNode.Value) == stepIndex)

						{

							// The first matching Step wins and ends the loop at this level.
							stepNode = xmlNode;

							return true;

						}

					}	

					

				}

			}



			// Also reached when nothing matched, so true does not mean a Step was found; stepNode
			// then keeps the value it came in with.
			return true;

		}

	}

}
