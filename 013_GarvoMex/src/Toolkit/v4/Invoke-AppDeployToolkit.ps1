<#
.SYNOPSIS
    Installs, uninstalls or repairs an application with PSAppDeployToolkit 4.
    GarvoMex edits the parameters, the $adtSession values and the phases below.
#>

[CmdletBinding()]
param
(
    [Parameter(Mandatory = $false)]
    [ValidateSet('Install', 'Uninstall', 'Repair')]
    [System.String]$DeploymentType = 'Install',

    [Parameter(Mandatory = $false)]
    [ValidateSet('Auto', 'Interactive', 'NonInteractive', 'Silent')]
    [System.String]$DeployMode,

    [Parameter(Mandatory = $false)]
    [System.Management.Automation.SwitchParameter]$AllowRebootPassThru,

    [Parameter(Mandatory = $false)]
    [System.Management.Automation.SwitchParameter]$TerminalServerMode,

    [Parameter(Mandatory = $false)]
    [System.Management.Automation.SwitchParameter]$DisableLogging
)

$adtSession = @{
    AppVendor = ''
    AppName = ''
    AppVersion = ''
    AppArch = ''
    AppLang = 'EN'
    AppRevision = '01'
    AppProcessesToClose = @()
    AppScriptDate = '2025-01-01'
    AppScriptAuthor = '<author name>'
    RequireAdmin = $true
    DeployAppScriptVersion = '4.1.0'
}

function Install-ADTDeployment
{
    ##================================================
    ## MARK: Pre-Install
    ##================================================

    Show-ADTInstallationWelcome -AllowDefer -DeferTimes 3
    Show-ADTInstallationProgress


    ##================================================
    ## MARK: Install
    ##================================================


    ##================================================
    ## MARK: Post-Install
    ##================================================

}

function Uninstall-ADTDeployment
{
    ##================================================
    ## MARK: Pre-Uninstall
    ##================================================

    Show-ADTInstallationProgress


    ##================================================
    ## MARK: Uninstall
    ##================================================


    ##================================================
    ## MARK: Post-Uninstall
    ##================================================

}

function Repair-ADTDeployment
{
    ##================================================
    ## MARK: Pre-Repair
    ##================================================

    Show-ADTInstallationProgress


    ##================================================
    ## MARK: Repair
    ##================================================


    ##================================================
    ## MARK: Post-Repair
    ##================================================

}

Import-Module -Name "$PSScriptRoot\PSAppDeployToolkit\PSAppDeployToolkit.psd1" -Force
$adtSession = Open-ADTSession -SessionState $ExecutionContext.SessionState @adtSession @PSBoundParameters -PassThru
& "$($adtSession.DeploymentType)-ADTDeployment"
Close-ADTSession
