// Missing from the first commit: IProjectService, which loads, saves, encrypts, diffs and merges the solution
// (workspace) file. The format is the one CloudConnectionStore writes when it migrates the legacy connection list:
// <Workspace><Version/><MinimumVersion/><ID/><Items><Project><ID/><Name/><Properties><key>value</key>...</Properties>
// </Project><Folder><ID/><Name/><Items/></Folder></Items><Properties/></Workspace>. With a password, <Items> is
// replaced by <Encrypted Salt="...">, the AES encryption of the <Items> element under a key derived from the password.
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using JalvaDor.Contracts.Data.Protection;
using JalvaDor.Contracts.Projects;

namespace Services
{
    [Export(typeof(IProjectService))]
    internal sealed class ProjectService : IProjectService
    {
        static readonly Version CurrentVersion = new Version(1, 9);
        static readonly XNamespace Ns = ResourceStrings.GetResourceText(461344818);
        const string EncryptedName = "Encrypted", FolderName = "Folder", CheckText = "JalvaDor.Workspace";

        [Import]
        Lazy<IDataProtectionService> _dataProtectionService;

        static string N(int id) => ResourceStrings.GetResourceText(id);

        public IProject CreateProject(ISolutionFolder parent) => new SolutionProject { ID = Guid.NewGuid(), Parent = parent };

        public ISolution CreateSolution() =>
            new Solution2 { ID = Guid.NewGuid(), Version = CurrentVersion, MinimumVersion = CurrentVersion };

        public ISolution LoadSolution(string filePath, SolutionPasswordProvider passwordProvider = null)
        {
            Solution2 solution;
            using (var stream = File.OpenRead(filePath))
                solution = (Solution2)LoadSolution(stream, passwordProvider);
            solution.FilePath = filePath;
            return solution;
        }

        public ISolution LoadSolution(Stream stream, SolutionPasswordProvider passwordProvider = null)
        {
            var root = XDocument.Load(stream).Root;
            if (root == null || root.Name.LocalName != N(461345005))
                throw new InvalidDataException("The file is not a workspace.");

            var solution = new Solution2
            {
                ID = ConvertStringToGuid((string)root.Element(Ns + N(461344931))),
                Version = Version.Parse((string)root.Element(Ns + N(461344926)) ?? "1.0"),
                MinimumVersion = Version.Parse((string)root.Element(Ns + N(461344904)) ?? "1.0")
            };
            if (solution.MinimumVersion > CurrentVersion)
                throw new InvalidDataException("The workspace was written by a newer version.");
            ReadProperties(root.Element(Ns + N(461345650)), solution);

            var items = root.Element(Ns + N(461344938));
            var encrypted = root.Element(Ns + EncryptedName);
            if (encrypted != null)
            {
                var password = passwordProvider?.Invoke(solution.ID);
                if (password == null)
                    throw Fault(ProjectEncryptionErrorCode.InvalidPassword, "No password was given.");
                items = Decrypt(encrypted, password);
                solution.SetPassword(password);
            }
            if (items != null)
                ReadItems(items, (SolutionNode)solution.RootFolder, solution);
            return solution;
        }

        static Exception Fault(ProjectEncryptionErrorCode code, string message) =>
            new InvalidDataException("The workspace cannot be opened.", new ProjectEncryptionException(code, message));

        void ReadItems(XElement items, SolutionNode folder, Solution2 solution)
        {
            foreach (var element in items.Elements())
            {
                ISolutionItem item;
                if (element.Name.LocalName == FolderName)
                {
                    var child = (SolutionNode)solution.CreateFolder(folder);
                    ReadItems(element.Element(Ns + N(461344938)) ?? new XElement("none"), child, solution);
                    item = child;
                }
                else if (element.Name.LocalName == N(461345627))
                {
                    var project = new SolutionProject { Parent = folder };
                    ReadProperties(element.Element(Ns + N(461345650)), project);
                    item = project;
                }
                else continue;

                var id = ConvertStringToGuid((string)element.Element(Ns + N(461344931)));
                if (item is SolutionProject p) p.ID = id; else ((SolutionNode)item).ID = id;
                item.Name = (string)element.Element(Ns + N(461345605));
                folder.Items.Add(item);
            }
        }

        void ReadProperties(XElement properties, IProjectPropertyGroupContainer container)
        {
            if (properties == null) return;
            foreach (var property in properties.Elements())
                container.SetProperty(XmlConvert.DecodeName(property.Name.LocalName), Unprotect(property.Value));
        }

        /// <summary>Secrets are kept protected (for the user by the migrated connection list, portably on save): read them back.</summary>
        string Unprotect(string value)
        {
            if (value.Length < 5 || value[3] != ':')
                return value;
            try { return _dataProtectionService.Value.Unprotect(value); }
            catch { return value; }
        }

        public void SaveSolution(ISolution solution) => SaveSolution(solution, solution.FilePath, false);

        public void SaveSolution(ISolution solution, string filePath, bool createBackup)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(directory);
            if (createBackup && File.Exists(filePath))
                File.Copy(filePath, filePath + ".bak", true);

            var temporaryPath = filePath + ".tmp";
            using (var stream = File.Create(temporaryPath))
                SaveSolution(solution, stream);
            if (File.Exists(filePath)) File.Delete(filePath);
            File.Move(temporaryPath, filePath);
        }

        public void SaveSolution(ISolution solution, Stream stream)
        {
            var solution2 = (Solution2)solution;
            var root = new XElement(Ns + N(461345005),
                new XElement(Ns + N(461344926), (solution.Version ?? CurrentVersion).ToString()),
                new XElement(Ns + N(461344904), (solution.MinimumVersion ?? CurrentVersion).ToString()),
                new XElement(Ns + N(461344931), ConvertGuidToString(solution.ID)),
                WriteProperties(solution2));

            var items = WriteItems(solution.RootFolder);
            root.Add(solution.HasPassword ? Encrypt(items, solution2.GetPassword()) : items);
            new XDocument(root).Save(stream);
        }

        XElement WriteItems(ISolutionFolder folder) =>
            new XElement(Ns + N(461344938), folder.Items.Select(item =>
            {
                var element = new XElement(Ns + (item is ISolutionFolder ? FolderName : N(461345627)),
                    new XElement(Ns + N(461344931), ConvertGuidToString(item.ID)),
                    new XElement(Ns + N(461345605), item.Name ?? string.Empty));
                if (item is ISolutionFolder subFolder) element.Add(WriteItems(subFolder));
                else if (item is IProjectPropertyGroupContainer container) element.Add(WriteProperties(container));
                return element;
            }));

        XElement WriteProperties(IProjectPropertyGroupContainer container) =>
            new XElement(Ns + N(461345650), container.PropertyGroups.SelectMany(g => g.Properties)
                .Where(p => p.Name != null && p.Value != null)
                .Select(p => new XElement(Ns + XmlConvert.EncodeLocalName(p.Name), Protect(p.Name, p.Value))));

        /// <summary>Secrets (connection strings, passwords, keys) are kept protected in the file, in the portable scope since the file is synced.</summary>
        string Protect(string name, string value)
        {
            bool secret = name == N(461345355) || name.EndsWith(N(461345461), StringComparison.Ordinal) ||
                          name.EndsWith("Passphrase", StringComparison.Ordinal) || name.EndsWith("PrivateKey", StringComparison.Ordinal);
            return secret && value.Length > 0 ? _dataProtectionService.Value.Protect(value, JalvaDor.Contracts.Data.Protection.DataProtectionScope.Application) : value;
        }

        #region Encryption

        static byte[] DeriveKey(SecureString password, byte[] salt)
        {
            var chars = new char[password.Length];
            var pointer = Marshal.SecureStringToBSTR(password);
            try
            {
                Marshal.Copy(pointer, chars, 0, chars.Length);
                using (var derive = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(chars), salt, 10000))
                    return derive.GetBytes(32);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(pointer);
                Array.Clear(chars, 0, chars.Length);
            }
        }

        static XElement Encrypt(XElement items, SecureString password)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(salt);
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(password, salt);
                aes.GenerateIV();
                var plain = Encoding.UTF8.GetBytes(CheckText + items.ToString(SaveOptions.DisableFormatting));
                using (var encryptor = aes.CreateEncryptor())
                {
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    return new XElement(Ns + EncryptedName, new XAttribute("Salt", Convert.ToBase64String(salt)),
                        Convert.ToBase64String(aes.IV.Concat(cipher).ToArray()));
                }
            }
        }

        static XElement Decrypt(XElement encrypted, SecureString password)
        {
            string text;
            try
            {
                var data = Convert.FromBase64String(encrypted.Value);
                using (var aes = Aes.Create())
                {
                    aes.Key = DeriveKey(password, Convert.FromBase64String((string)encrypted.Attribute("Salt")));
                    aes.IV = data.Take(16).ToArray();
                    using (var decryptor = aes.CreateDecryptor())
                        text = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
            catch (CryptographicException)
            {
                text = null;
            }
            if (text == null || !text.StartsWith(CheckText, StringComparison.Ordinal))
                throw Fault(ProjectEncryptionErrorCode.InvalidPassword, "The password is not correct.");
            return XElement.Parse(text.Substring(CheckText.Length));
        }

        #endregion

        public string ConvertGuidToString(Guid guid) => guid.ToString(N(461344893)).ToUpperInvariant();

        /// <summary>Reads a GUID; a number (the legacy connection list's) maps to a GUID of its own.</summary>
        public Guid ConvertStringToGuid(string s)
        {
            if (Guid.TryParse(s, out var guid)) return guid;
            if (int.TryParse(s, out var number)) return new Guid(number, 0, 0, new byte[8]);
            return Guid.NewGuid();
        }

        /// <summary>True when the two solutions hold different connections.</summary>
        public bool DiffTest(ISolution sourceSolution, ISolution targetSolution) =>
            !Fingerprint(sourceSolution).SequenceEqual(Fingerprint(targetSolution));

        static string[] Fingerprint(ISolution solution) =>
            solution.RootFolder.DescendantItems
                .Select(i => i.ID + "|" + i.Name + "|" + (i as IProject)?.ETag + "|" + (i.Parent as ISolutionItem)?.ID)
                .OrderBy(s => s, StringComparer.Ordinal).ToArray();

        /// <summary>Adds to the target the connections and folders of the source that it lacks; true when it changed.</summary>
        public bool Merge(ISolution sourceSolution, ISolution targetSolution)
        {
            bool changed = false;
            foreach (var item in sourceSolution.RootFolder.DescendantItems.ToArray())
            {
                if (targetSolution.TryGetItem(item.ID) != null) continue;
                var parent = (item.Parent != null ? targetSolution.TryGetItem(item.Parent.ID) as ISolutionFolder : null) ?? targetSolution.RootFolder;
                ISolutionItem copy;
                if (item is IProject project)
                {
                    copy = project.Clone();
                }
                else
                {
                    var folder = (SolutionNode)targetSolution.CreateFolder(parent);
                    folder.ID = item.ID;
                    folder.Name = item.Name;
                    copy = folder;
                }
                copy.Parent = parent;
                parent.Items.Add(copy);
                changed = true;
            }
            return changed;
        }
    }
}
