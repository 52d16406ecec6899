<#
.SYNOPSIS
    Installs, uninstalls or repairs an application with PSAppDeployToolkit 3.
    GarvoMex edits the parameters, the application variables and the phases below.
#>
[CmdletBinding()]
Param (
    [Parameter(Mandatory = $false)]
    [ValidateSet('Install', 'Uninstall', 'Repair')]
    [string]$DeploymentType = 'Install',
    [Parameter(Mandatory = $false)]
    [ValidateSet('Interactive', 'Silent', 'NonInteractive')]
    [string]$DeployMode = 'Interactive',
    [Parameter(Mandatory = $false)]
    [switch]$AllowRebootPassThru = $false,
    [Parameter(Mandatory = $false)]
    [switch]$TerminalServerMode = $false,
    [Parameter(Mandatory = $false)]
    [switch]$DisableLogging = $false
)

Try {
    [string]$appVendor = ''
    [string]$appName = ''
    [string]$appVersion = ''
    [string]$appArch = ''
    [string]$appLang = 'EN'
    [string]$appRevision = '01'
    [string]$appScriptDate = '01/01/2025'
    [string]$appScriptAuthor = '<author name>'
    [version]$deployAppScriptVersion = [version]'3.10.2'

    [string]$scriptDirectory = Split-Path -Path $MyInvocation.MyCommand.Definition -Parent
    . "$scriptDirectory\AppDeployToolkit\AppDeployToolkitMain.ps1"

    If ($deploymentType -ine 'Uninstall' -and $deploymentType -ine 'Repair') {
        ##*===============================================
        ##* PRE-INSTALLATION
        ##*===============================================

        Show-InstallationWelcome -AllowDefer -DeferTimes 3
        Show-InstallationProgress


        ##*===============================================
        ##* INSTALLATION
        ##*===============================================


        ##*===============================================
        ##* POST-INSTALLATION
        ##*===============================================

    }
    ElseIf ($deploymentType -ieq 'Uninstall') {
        ##*===============================================
        ##* PRE-UNINSTALLATION
        ##*===============================================

        Show-InstallationProgress


        ##*===============================================
        ##* UNINSTALLATION
        ##*===============================================


        ##*===============================================
        ##* POST-UNINSTALLATION
        ##*===============================================

    }
    ElseIf ($deploymentType -ieq 'Repair') {
        ##*===============================================
        ##* PRE-REPAIR
        ##*===============================================

        Show-InstallationProgress


        ##*===============================================
        ##* REPAIR
        ##*===============================================


        ##*===============================================
        ##* POST-REPAIR
        ##*===============================================

    }

    Exit-Script -ExitCode $mainExitCode
}
Catch {
    Exit-Script -ExitCode 60001
}
