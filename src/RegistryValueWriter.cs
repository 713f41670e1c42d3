/*
 * Asks the user to confirm writing one DWORD registry value, then writes it. The constructor only
 * stores the hive, view, subkey path, value name and number, fixes the kind to DWord, and calls
 * SetActive(false). IsValid builds a summary from those fields and the two label helpers and shows
 * it in an OK/Cancel box. On OK it opens the base key, creates or opens the subkey and sets the
 * value. Each outcome is reported in a message box, and the result is true only when SetValue
 * completed.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

public class RegistryValueWriter : ValidityCheck
{
    /// <summary>
    /// The long argument is stored boxed in an object field, so code reading it must unbox it as
    /// long, not int. valueType is always DWord here, whatever the other arguments are.
    /// </summary>
    public RegistryValueWriter (string keyPath, string subKeyPath, RegistryHive hive, RegistryView registryView, string subKey, string name, long value)
    {
        this.keyPath = keyPath;
        this.subKeyPath = subKeyPath;
        this.hive = hive;
        this.registryView = registryView;
        this.valueType = RegistryValueKind.DWord;
        this.subKey = subKey;
        this.name = name;
        this.value = value;

        // Starts inactive; IsValid calls SetActive(true) again only on its Cancel path.
        base.SetActive(false);
    }


    /// <summary>
    /// Returns false when the user cancels and when any step of the write throws, and true only
    /// after SetValue returned; exceptions are shown to the user rather than rethrown.
    /// </summary>
    public override bool IsValid ()
    {
        StringBuilder stringBuilder;
        RegistryKey currentKeyCopy = null;
        RegistryKey subKeyObject = null;

        base.SetActive(false);

        bool writeResult = false;

        try
        {
            stringBuilder = new StringBuilder();

            // keyPath is an optional heading line; when it is null or empty it is left out of the
            // summary.
            if (string.IsNullOrEmpty(keyPath) == false)
            {
                stringBuilder.AppendLine(keyPath);
            }

            stringBuilder.AppendLine(Messages.WriteRegistryValueBlock4);
            stringBuilder.AppendLine();
            // Block1 takes two format arguments, hive label then view label; an unnamed hive gives
            // an empty label here.
            stringBuilder.AppendFormat(Messages.WriteRegistryValueBlock1, GetHiveString(hive), GetViewString(registryView));
            stringBuilder.AppendFormat(Messages.WriteRegistryValueBlock2, subKey);
            stringBuilder.AppendFormat(Messages.WriteRegistryValueBlock3, name);

            if (valueType == RegistryValueKind.String)
            {
                string valueString = (string) value;
                stringBuilder.AppendFormat(Messages.WriteRegistryValueBlock10, valueString);
            }
            else
            {
                // With the DWord kind set by the constructor this branch runs and unboxes the
                // stored long; for example, a value of 5 appears in the summary as "5".
                long valueLong = (long) value;
                stringBuilder.AppendFormat(Messages.WriteRegistryValueBlock10, valueLong.ToString());
            }

            stringBuilder.AppendLine();
            stringBuilder.AppendLine();

            // Uses the fixed Block6 text when no subKeyPath was supplied.
            if (string.IsNullOrEmpty(subKeyPath) == true)
            {
                stringBuilder.AppendLine(Messages.WriteRegistryValueBlock6);
            }
            else
            {
                stringBuilder.AppendLine(subKeyPath);
            }

            stringBuilder.AppendLine(Messages.WriteRegistryValueBlock9);

            // Any result other than OK, including closing the box, takes the Cancel branch below.
            if (MessageBox.Show(stringBuilder.ToString(), Messages.WriteRegistryValueMessageBox2, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                currentKeyCopy = null;
                subKeyObject = null;

                try
                {
                    // The view chosen here decides which view is written; on 64-bit Windows,
                    // Registry32 targets the 32-bit redirected view.
                    currentKeyCopy = RegistryKey.OpenBaseKey(hive, registryView);

                    if (currentKeyCopy == null)
                    {
                        throw (new Exception(Messages.WriteRegistryValueException1 + GetHiveString(hive) + Messages.WriteRegistryValueBlock7 + GetViewString(registryView) + Messages.WriteRegistryValueException2));
                    }

                    // CreateSubKey opens the subkey if it exists or creates the missing levels,
                    // returning a writable key.
                    subKeyObject = currentKeyCopy.CreateSubKey(subKey);

                    if (subKeyObject == null)
                    {
                        throw (new Exception(Messages.WriteRegistryValueException3 + subKey));
                    }

                    else
                    {
                        bool write = false;

                        if (valueType == RegistryValueKind.DWord)
                        {
                            subKeyObject.SetValue(name, value, RegistryValueKind.DWord);
                            write = true;
                            // writeResult becomes true only after SetValue returns, so a failed
                            // write leaves it false and the catch below reports it.
                            writeResult = true;
                        }
                        else if (valueType == RegistryValueKind.String)
                        {
                            subKeyObject.SetValue(name, value, RegistryValueKind.String);
                            write = true;
                            writeResult = true;
                        }

                        if (write == true)
                        {
                            MessageBox.Show(Messages.WriteRegistryValueMessageBox4, Messages.WriteRegistryValueMessageBox4);
                        }
                        else
                        {
                            // Reached only when valueType is neither DWord nor String; nothing is
                            // written and the method returns false.
                            MessageBox.Show(Messages.WriteRegistryValueMessageBoxBlock2 + GetViewString(registryView) + Messages.WriteRegistryValueBlock7 + subKey + Messages.WriteRegistryValueBlock8 + name + Messages.WriteRegistryValueBlock8 + (value == null ? "" : value.ToString()) + Messages.WriteRegistryValueBlock5, Messages.WriteRegistryValueMessageBoxBlock2, MessageBoxButtons.OK);
                        }
                    }
                }
                catch (Exception x)
                {
                    // The error text lists view, subkey, name and value, then the exception
                    // message; a null value prints as empty.
                    MessageBox.Show(Messages.WriteRegistryValueMessageBox3 + GetViewString(registryView) + Messages.WriteRegistryValueBlock7 + subKey + Messages.WriteRegistryValueBlock8 + name + Messages.WriteRegistryValueBlock8 + (value == null ? "" : value.ToString()) + Messages.WriteRegistryValueBlock5 + x.Message, Messages.WriteRegistryValueMessageBoxBlock1, MessageBoxButtons.OK);
                }
                finally
                {
                    // Runs whether or not the write succeeded.
                    if (subKeyObject != null)
                    {
                        subKeyObject.Close();
                    }
                }
            }
            else
            {
                base.SetActive(true);
                return false;
            }
        }
        catch (Exception x)
        {
            // Catches failures outside the inner try, such as while building the summary, and
            // reports them in the same format as the inner catch.
            MessageBox.Show(Messages.WriteRegistryValueMessageBox3 + GetViewString(registryView) + Messages.WriteRegistryValueBlock7 + subKey + Messages.WriteRegistryValueBlock8 + name + Messages.WriteRegistryValueBlock8 + (value == null ? "" : value.ToString()) + Messages.WriteRegistryValueBlock5 + x.Message, Messages.WriteRegistryValueMessageBoxBlock1, MessageBoxButtons.OK);
        }

        return writeResult;
    }


    /// <summary>
    /// A view outside Default, Registry32 and Registry64 gets the Block14 label.
    /// </summary>
    static string GetViewString (RegistryView view)
    {
        switch(view)
        {
            case RegistryView.Default :
                return Messages.WriteRegistryValueBlock13;

            case RegistryView.Registry32 : 
                return Messages.WriteRegistryValueBlock12;
                
            case RegistryView.Registry64 :
                return Messages.WriteRegistryValueBlock11;
                
            default :
                return Messages.WriteRegistryValueBlock14;
        }
    }


    /// <summary>
    /// A hive with no case here gives an empty string, leaving a blank in the summary and error
    /// texts.
    /// </summary>
    static string GetHiveString (RegistryHive hive)
    {
        switch(hive)
        {
            case RegistryHive.ClassesRoot :
                return Messages.WriteRegistryValueBlock15;
                
            case RegistryHive.CurrentConfig :
                return Messages.WriteRegistryValueBlock16;
                
            case RegistryHive.CurrentUser :
                return Messages.WriteRegistryValueBlock17;
                
            case RegistryHive.DynData :
                return Messages.WriteRegistryValueBlock18;
                
            case RegistryHive.LocalMachine :
                return Messages.WriteRegistryValueBlock19;

#pragma warning disable 612, 618
            // Obsolete-member warnings 612 and 618 are silenced only around this case label.
            case RegistryHive.PerformanceData :
#pragma warning restore 612, 618
                return Messages.WriteRegistryValueBlock20;
                
            case RegistryHive.Users :
                return Messages.WriteRegistryValueBlock21;
                
            default :
                return "";
        }
    }


    string keyPath;
    /// <summary>
    /// Shown after the value details; Block6 replaces it when empty.
    /// </summary>
    string subKeyPath;
    RegistryHive hive;
    RegistryView registryView;
    RegistryValueKind valueType;
    /// <summary>
    /// Path relative to the base key of hive and view, passed unchanged to CreateSubKey.
    /// </summary>
    string subKey;
    string name;
    /// <summary>
    /// Holds the boxed long from the constructor; IsValid picks how to unbox it from valueType.
    /// </summary>
    object value;
    
    /// <summary>
    /// NonSerialized keeps this field out of formatter-based serialization of the object.
    /// </summary>
    [NonSerialized]
    internal string Comment;
}
