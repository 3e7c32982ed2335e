/*
 * Code-behind for the main window. It loads a VB project on a worker thread, shows its files in a
 * tree, runs clone searches on a second worker thread, and highlights matched code in a left and a
 * right document tab. Worker threads touch the UI only through Dispatcher.BeginInvoke. The fields
 * projectIsLoaded and _searcher are shared between the threads and drive which controls
 * UpdateEnabledStates enables. A project must finish loading before any search or apply control is
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.Unify;
using Microsoft.Win32;
using VBParser;

namespace EVLAFEN.DejaVu.GUI
{
	/// <summary>
	/// Interaction logic for Main.xaml
	/// </summary>
	public partial class Main
	{
		/// <summary>
		/// Member last highlighted in the left tabs, stored as its generic declaration;
		/// HighLightMember removes this highlight before adding a new one.
		/// </summary>
		private MemberDeclaration _highLightedMember;
		/// <summary>
		/// Result last highlighted on both sides; HighLightUnifyResult removes its highlights
		/// before replacing it.
		/// </summary>
		private MatchResult _highlightedUnifyResult;
		private readonly OpenFileDialog _fileDialog = new OpenFileDialog();
		/// <summary>
		/// Written by the OpenProject worker thread and read by UpdateEnabledStates on the UI
		/// thread.
		/// </summary>
		private bool projectIsLoaded;
		private Thread cloneSearchThread;
		private Thread semanticalAnalyseThread;
		/// <summary>
		/// Non-null exactly while a clone search is running; DoSearchClones uses it to refuse a
		/// second search.
		/// </summary>
		private MatchSearcher _searcher;
		private List<ExtractedMethod> codeClones = new List<ExtractedMethod>();

		private CodeAnalyzer Analyzer { get; set; }

		public Main()
		{
			InitializeComponent();
			Analyzer = new CodeAnalyzer();
			_fileDialog.FileOk += FileDialogFileOk;

			Analyzer.ResolveStatusChanged += AnalyzerResolveStatusChanged;
			// With projectIsLoaded still false, only the open menu item ends up enabled.
			UpdateEnabledStates(false, false);
		}

		/// <summary>
		/// The worker threads never set IsBackground, so they are foreground threads; they are
		/// aborted here so a running analysis or search does not outlive the window.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			if (cloneSearchThread != null)
			{
				cloneSearchThread.Abort();
			}

			if (semanticalAnalyseThread != null)
			{
				semanticalAnalyseThread.Abort();
			}
		}

		/// <summary>
		/// Raised from whichever thread runs the analysis, so it reports only through SetStatus;
		/// statuses not listed leave the label unchanged.
		/// </summary>
		private void AnalyzerResolveStatusChanged(ResolveStatus newStatus)
		{
			switch (newStatus)
			{
				case ResolveStatus.ScopeBuilding:
					SetStatus("Building scopetree...");
					break;
				case ResolveStatus.ReferenceResolving:
					SetStatus("Resolving references...");
					break;
				case ResolveStatus.TypeScanning:
					SetStatus("Scanning types...");
					break;
				case ResolveStatus.TypeBuilding:
					SetStatus("Building types...");
					break;
				case ResolveStatus.Resolving:
					SetStatus("Resolving types...");
					break;
				case ResolveStatus.Done:
					SetStatus("Finished analysing");
					break;
			}
		}

		/// <summary>
		/// BeginInvoke queues the change on the UI thread and returns at once, so worker threads
		/// can call this.
		/// </summary>
		private void SetStatus(string status)
		{
			Dispatcher.BeginInvoke(new Action(() => { statusLabel.Content = status; }));
		}

		private void OnFileOpen(object sender, RoutedEventArgs e)
		{
			_fileDialog.ShowDialog();
		}

		private void FileDialogFileOk(object sender, CancelEventArgs e)
		{
			// The comparison is case-sensitive, so "App.VBPROJ" is rejected. e.Cancel is never
			// set, so the dialog still closes.
			if (Path.GetExtension(_fileDialog.FileName) != ".vbproj")
			{
				SetStatus("Not a vb project file...");
				return;
			}

			// The parsing runs off the UI thread; the lambda reads FileName when the thread
			// starts.
			semanticalAnalyseThread = new Thread(() => OpenProject(_fileDialog.FileName));
			semanticalAnalyseThread.Start();
		}

		/// <summary>
		/// Runs on a worker thread. It disables the controls, replaces the loaded project, parses
		/// it, and then queues the tree rebuild, the clearing of old views and the re-enabling, in
		/// that order.
		/// </summary>
		private void OpenProject(string fileName)
		{
			Dispatcher.BeginInvoke(
				new Action(() => UpdateEnabledStates(true, false)));
			SetStatus("Loading files...");

			try
			{
				// Clearing first keeps only one project in the analyzer and in the tree.
				Analyzer.Projects.Clear();
				Analyzer.AddProject(fileName);

				SetStatus("Parsing syntax...");
				Analyzer.BuildASTs();
			}
			catch (Exception ex)
			{
				// A project file that can't be read or parsed leaves no project loaded, and the
				// window leaves its loading state.
				projectIsLoaded = false;
				SetStatus("Could not open the project: " + ex.Message);
				Dispatcher.BeginInvoke(
					new Action(() => UpdateEnabledStates(false, false)));
				return;
			}

			// Calls queued at the same priority run in order, so the tree is rebuilt before the
			// old tabs are cleared.
			Dispatcher.BeginInvoke(
				new Action(UpdateFileTree));
			// The earlier project's clones, substitutions and selected files go with its tabs.
			Dispatcher.BeginInvoke(
				new Action(() => { ClearEverything(); SubstitutionsList.ItemsSource = null; SelectedFileList.Items.Clear(); }));

			SetStatus("Done...");
			// Set before the final BeginInvoke is queued, so the queued UpdateEnabledStates reads it.
			projectIsLoaded = true;
			Dispatcher.BeginInvoke(
				new Action(() => UpdateEnabledStates(false, false)));
		}

		/// <summary>
		/// Rebuilds the whole tree. Each project gets a Files node, a References node listing
		/// assembly and project references by Name, and a Default imports node listing namespace
		/// strings.
		/// </summary>
		private void UpdateFileTree()
		{
			FileTree.Items.Clear();
			foreach (Project project in Analyzer.Projects)
			{
				TreeViewItem projectItem = new TreeViewItem();
				projectItem.Header = project.Name;
				projectItem.IsExpanded = true;
				FileTree.Items.Add(projectItem);
				AddFileTreeItems(project, projectItem);

				TreeViewItem referencesItem = new TreeViewItem();
				referencesItem.Header = "References";
				referencesItem.DisplayMemberPath = "Name";
				projectItem.Items.Add(referencesItem);
				foreach (Reference reference in project.References)
				{
					referencesItem.Items.Add(reference);
				}
				foreach (Reference reference in project.ProjectReferences)
				{
					referencesItem.Items.Add(reference);
				}

				TreeViewItem importsItem = new TreeViewItem();
				importsItem.Header = "Default imports";
				projectItem.Items.Add(importsItem);
				foreach (string import in project.Imports.Select(i => i.Namespace))
				{
					importsItem.Items.Add(import);
				}
			}
		}

		private void AddFileTreeItems(Project project, TreeViewItem projectItem)
		{
			TreeViewItem filesItem = new TreeViewItem();
			filesItem.Header = "Files";
			filesItem.IsExpanded = true;
			filesItem.DisplayMemberPath = "Name";
			filesItem.MouseDoubleClick += FileDoubleClicked;
			projectItem.Items.Add(filesItem);

			// A path such as "Forms\Main.vb" splits into "Forms" and "Main.vb"; dropping the last
			// part leaves the folder chain ["Forms"].
			foreach (CodeFile file in project.CodeFiles.Where(f => f.Path.Contains("\\"))
				.OrderBy(f => f.Path))
			{
				string[] fileDirectories = file.Path.Split('\\');
				AddFileTreeItems(filesItem, file, fileDirectories.Take(fileDirectories.Length - 1));
			}

			// Files at the project root are added after the folder nodes, so they are listed below
			// them.
			foreach (CodeFile file in project.CodeFiles.Where(f => !f.Path.Contains("\\"))
				.OrderBy(f => f.Path))
			{
				filesItem.Items.Add(file);
			}
		}

		/// <summary>
		/// Recursive: each level takes one folder name, finds or creates that child node, and
		/// passes on the rest; with no parts left, the file itself is added. For "A\B\c.vb" the
		/// file ends up under node A, then node B.
		/// </summary>
		private void AddFileTreeItems(TreeViewItem parent, CodeFile file, IEnumerable<string> pathParts)
		{
			if (!pathParts.Any())
			{
				parent.Items.Add(file);
				return;
			}

			string folderName = pathParts.First();

			// Reusing a node with the same header keeps all files of a folder together.
			TreeViewItem item = parent.Items.OfType<TreeViewItem>().FirstOrDefault(t => t.Header as string == folderName);
			if (item == null)
			{
				item = new TreeViewItem();
				item.Header = folderName;
				item.IsExpanded = false;
				item.DisplayMemberPath = "Name";
				item.MouseDoubleClick += FileDoubleClicked;
				parent.Items.Add(item);
			}

			AddFileTreeItems(item, file, pathParts.Skip(1));
		}

		/// <summary>
		/// A constructed generic member is mapped to its generic declaration before it is
		/// highlighted. If the member has no code file, nothing is highlighted and the old member
		/// stays recorded.
		/// </summary>
		public void HighLightMember(MemberDeclaration member)
		{
			if (member is ConstructedMemberDeclaration)
			{
				member = (member as ConstructedMemberDeclaration).GenericMember;
			}

			UnHighlightMember(_highLightedMember, LeftFileTabs);
			DocumentTab tab = OpenInTab(member.CodeFile, LeftFileTabs);
			if (tab == null)
			{
				return;
			}

			// A newly created tab is not loaded until WPF lays it out, so highlighting waits for
			// its Loaded event.
			if (tab.IsLoaded)
			{
				tab.HighLight(member);
				UpdateLayout();
			}
			else
			{
				tab.Loaded += (a, b) =>
				{
					tab.HighLight(member);
					UpdateLayout();
				};
			}
			_highLightedMember = member;
		}

		/// <summary>
		/// Only looks for a tab already showing the member's file and never opens one; a null
		/// member, as on the first highlight, does nothing.
		/// </summary>
		public void UnHighlightMember(MemberDeclaration member, TabControl tabs)
		{
			if (member is ConstructedMemberDeclaration)
			{
				member = (member as ConstructedMemberDeclaration).GenericMember;
			}

			if (member == null)
			{
				return;
			}

			TabItem tabItem = tabs.Items.Cast<TabItem>().FirstOrDefault(t => (t.Content as DocumentTab).ShownCodeFile == member.CodeFile);
			if (tabItem == null)
			{
				return;
			}
			DocumentTab tab = (tabItem as TabItem).Content as DocumentTab;
			if (tab == null)
			{
				return;
			}

			if (tab.IsLoaded)
			{
				tab.UnHighLight(member);
			}
			else
			{
				tab.Loaded += (a, b) => { tab.UnHighLight(member); };
			}
		}

		/// <summary>
		/// Passing null removes the current highlights and records no new result.
		/// </summary>
		public void HighLightUnifyResult(MatchResult unifyResult)
		{
			if (_highlightedUnifyResult != null)
			{
				UnHighLightUnifyResultItem(_highlightedUnifyResult.FirstOriginalTrees,
					_highlightedUnifyResult.FirstFile, LeftFileTabs);

				UnHighLightUnifyResultItem(_highlightedUnifyResult.SecondOriginalTrees,
					_highlightedUnifyResult.SecondFile, RightFileTabs);
			}
			_highlightedUnifyResult = unifyResult;
			if (unifyResult == null)
			{
				return;
			}

			HighLightUnifyResultItem(unifyResult.FirstOriginalTrees, unifyResult.FirstFile, LeftFileTabs);
			HighLightUnifyResultItem(unifyResult.SecondOriginalTrees, unifyResult.SecondFile, RightFileTabs);
		}

		private void HighLightUnifyResultItem(List<Tree> nodes, CodeFile file, TabControl tabs)
		{
			DocumentTab tab = OpenInTab(file, tabs);
			if (tab == null)
			{
				return;
			}

			if (tab.IsLoaded)
			{
				foreach (Tree node in nodes)
				{
					tab.HighLight(node);
					tab.UpdateLayout();
				}
			}
			else
			{
				tab.Loaded += (a, b) =>
				{
					foreach (Tree node in nodes)
					{
						tab.HighLight(node);
						tab.UpdateLayout();
					}
				};
			}
		}

		private void UnHighLightUnifyResultItem(List<Tree> nodes, CodeFile file, TabControl tabs)
		{
			TabItem tabItem = tabs.Items.Cast<TabItem>().FirstOrDefault(t => (t.Content as DocumentTab).ShownCodeFile == file);
			if (tabItem == null)
			{
				return;
			}
			DocumentTab tab = tabItem.Content as DocumentTab;
			if (tab == null)
			{
				return;
			}

			if (tab.IsLoaded)
			{
				foreach (Tree node in nodes)
				{
					tab.UnHighLight(node);
					tab.UpdateLayout();
				}
			}
			else
			{
				tab.Loaded += (a, b) =>
				{
					foreach (Tree node in nodes)
					{
						tab.UnHighLight(node);
						tab.UpdateLayout();
					}
				};
			}
		}

		/// <summary>
		/// Returns the tab showing the file, creating one if needed, and selects it; a null file
		/// gives null.
		/// </summary>
		private DocumentTab OpenInTab(CodeFile newFile, TabControl tabs)
		{
			if (newFile == null)
			{
				return null;
			}

			TabItem tabItem = tabs.Items.Cast<TabItem>().FirstOrDefault(t => (t.Content as DocumentTab).ShownCodeFile == newFile);
			if (tabItem == null)
			{
				// Each TabControl holds at most one document, so opening another file drops the
				// old tab and its highlights.
				tabs.Items.Clear();
				tabItem = new TabItem();
				tabItem.Header = newFile.Name;
				DocumentTab tab = new DocumentTab(this);
				tab.SetCodeFile(newFile, Analyzer);
				tabItem.Content = tab;
				tabItem.UpdateLayout();
				tabs.Items.Add(tabItem);
			}
			tabs.SelectedItem = tabItem;
			return (tabItem.Content as DocumentTab);
		}

		private void FileDoubleClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// SelectedItem is a CodeFile only when a file leaf is selected; for a folder it is
			// null and nothing opens.
			OpenInTab(FileTree.SelectedItem as CodeFile, LeftFileTabs);
		}

		private void FindStatements(object sender, RoutedEventArgs e)
		{
			DoFindStatements();
		}

		/// <summary>
		/// The overloads differ only in search scope: whole type system, a file list, one file or
		/// one project.
		/// </summary>
		private void DoFindStatements()
		{
			SearchClones(searcher => searcher.Search());
		}

		private void DoFindStatements(List<CodeFile> files)
		{
			SearchClones(searcher => searcher.Search(files));
		}

		private void DoFindStatements(CodeFile file)
		{
			SearchClones(searcher => searcher.Search(file));
		}
		
		private void DoFindStatements(Project project)
		{
			SearchClones(searcher => searcher.Search(project));
		}

		/// <summary>
		/// Runs on the UI thread, since it sets the progress controls directly.
		/// </summary>
		private void SearchClones(Func<MatchSearcher, List<ExtractedMethod>> searchFunc)
		{
			SetStatus("Searching code clones");
			ProgressBar.Visibility = Visibility.Visible;
			ProgressList.Visibility = Visibility.Visible;
			DoSearchClones(searchFunc);
		}

		private void DoSearchClones(Func<MatchSearcher, List<ExtractedMethod>> searchFunc)
		{
			// Only one search runs at a time; a request made while one runs is ignored, though the
			// progress controls were already made visible.
			if (_searcher != null)
			{
				return;
			}

			UpdateEnabledStates(false, true);

			_searcher = new MatchSearcher(Analyzer.TypeSystem,
				new SafeObservable<MatchSearcherProgressItem>());
			_searcher.TypesProgressChanged += SearcherProgressChanged;
			// The progress items go into a SafeObservable bound to ProgressList while the search
			// fills it.
			ProgressList.ItemsSource = _searcher.ProgressItems;
			cloneSearchThread = new Thread(() =>
			{
				List<ExtractedMethod> result = searchFunc(_searcher);

				UniList.Dispatcher.BeginInvoke(new Action(() => { UniList.ItemsSource = result; }));

				SetStatus("Done...");
				// Clearing _searcher allows the next search to start. It is cleared from the
				// worker thread, so CancelSearch after this point finds no search to stop.
				_searcher = null;
				ProgressBar.Dispatcher.BeginInvoke(new Action(() => ProgressBar.Visibility = Visibility.Collapsed));
				ProgressList.Dispatcher.BeginInvoke(new Action(() => ProgressList.Visibility = Visibility.Collapsed));
				ProgressList.Dispatcher.BeginInvoke(
					new Action(() => UpdateEnabledStates(false, false)));
			});
			cloneSearchThread.Start();
		}

		/// <summary>
		/// Progress can be reported from the search thread, so the value is marshalled to the UI
		/// thread.
		/// </summary>
		private void SearcherProgressChanged(int progress)
		{
			ProgressBar.Dispatcher.BeginInvoke(new Action(() => ProgressBar.Value = progress));
		}

		/// <summary>
		/// A null selection, as when the list is cleared, leaves the current highlights and texts
		/// in place.
		/// </summary>
		private void UniSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ExtractedMethod item = UniList.SelectedItem as ExtractedMethod;
			if (item == null)
			{
				return;
			}
			HighLightUnifyResult(item.UnifyResult);
			SubstitutionsList.ItemsSource = item.Variables;
			ReplacementText.Text = item.MethodToString;
			ReplacementTextLeft.Text = item.LeftReplacementToString;
			ReplacementTextRight.Text = item.RightReplacementToString;
		}

		/// <summary>
		/// Runs synchronously on the UI thread. It applies the extraction, clears the views,
		/// re-analyzes the syntax trees, and then highlights the replacements again.
		/// </summary>
		private void ApplyButtonClick(object sender, RoutedEventArgs e)
		{
			ExtractedMethod item = UniList.SelectedItem as ExtractedMethod;
			if (item == null)
			{
				return;
			}
			UpdateEnabledStates(true, false);

			item.Apply();

			HighLightUnifyResultItem(item.LeftReplacement, item.UnifyResult.FirstFile, LeftFileTabs);
			HighLightUnifyResultItem(item.RightReplacement, item.UnifyResult.SecondFile, RightFileTabs);

			ClearEverything();

			CodeAnalyzer analyzer2 = Analyzer;
			ClearEverything();
			// The status updates raised here are queued by BeginInvoke and only show once this
			// method returns and frees the UI thread.
			analyzer2.AnalyzeASTs();

			// ClearEverything emptied both tab controls, so OpenInTab builds new tabs from the
			// re-analyzed code files.
			HighLightUnifyResultItem(item.LeftReplacement, item.UnifyResult.FirstFile, LeftFileTabs);
			HighLightUnifyResultItem(item.RightReplacement, item.UnifyResult.SecondFile, RightFileTabs);

			UpdateEnabledStates(false, false);
		}

		/// <summary>
		/// The recorded highlight fields and SubstitutionsList are kept; later unhighlight calls
		/// find no tab and return.
		/// </summary>
		private void ClearEverything()
		{
			UniList.ItemsSource = null;
			LeftFileTabs.Items.Clear();
			RightFileTabs.Items.Clear();
			ReplacementText.Text = "";
			ReplacementTextLeft.Text = "";
			ReplacementTextRight.Text = "";
		}

		private void CancelSearch(object sender, RoutedEventArgs e)
		{
			// Null when no search is running, so the call is skipped.
			_searcher?.CancelSearch();
		}

		/// <summary>
		/// Searches the project of the selected file; with a folder or nothing selected, it does
		/// nothing.
		/// </summary>
		private void FindCodeClonesInProject(object sender, RoutedEventArgs e)
		{
			CodeFile file = FileTree.SelectedItem as CodeFile;
			if (file == null)
			{
				return;
			}
			DoFindStatements(file.Project);
		}

		private void FindCodeClonesInFile(object sender, RoutedEventArgs e)
		{
			CodeFile firstFile = FileTree.SelectedItem as CodeFile;
			if (firstFile == null)
			{
				return;
			}
			DoFindStatements(firstFile);
		}

		/// <summary>
		/// Selecting an entry removes it, so a click takes a file out of the list.
		/// </summary>
		private void DeleteFile(object sender, SelectionChangedEventArgs e)
		{
			if (SelectedFileList.SelectedItem == null)
			{
				return;
			}

			SelectedFileList.Items.Remove(SelectedFileList.SelectedItem);
		}

		/// <summary>
		/// Each file selected in the tree is added once to SelectedFileList, which
		/// FindCodeClonesInFiles searches.
		/// </summary>
		private void SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			CodeFile file = FileTree.SelectedItem as CodeFile;
			if (file == null)
			{
				return;
			}

			if (SelectedFileList.Items.Contains(file))
			{
				return;
			}

			SelectedFileList.Items.Add(file);
		}

		private void FindCodeClonesInFiles(object sender, RoutedEventArgs e)
		{
			List<CodeFile> selectedFiles = SelectedFileList.Items.Cast<CodeFile>().ToList();
			DoFindStatements(selectedFiles);
		}

		/// <summary>
		/// For example, after a load with projectIsLoaded true, (false, false) enables everything
		/// except stop. During a search, (false, true) enables only stop.
		/// </summary>
		private void UpdateEnabledStates(bool isLoadingProject, bool isCloneDetecting)
		{
			applyButton.IsEnabled = projectIsLoaded && !isLoadingProject && !isCloneDetecting;
			openMenuItem.IsEnabled = !isLoadingProject && !isCloneDetecting;
			analyseAllMenuItem.IsEnabled = projectIsLoaded && !isLoadingProject && !isCloneDetecting;
			analyseFileMenuItem.IsEnabled = projectIsLoaded && !isLoadingProject && !isCloneDetecting;
			analyseProjectMenuItem.IsEnabled = projectIsLoaded && !isLoadingProject && !isCloneDetecting;
			analyseFilesMenuItem.IsEnabled = projectIsLoaded && !isLoadingProject && !isCloneDetecting;
			stopSearchMenuItem.IsEnabled = isCloneDetecting;
		}
	}
}
